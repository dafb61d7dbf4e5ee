/*
 * Holds the settings of one Шлейф tree node and shows them in the tree. Every property setter
 * rewrites the node's ItemText through TreeNameUpdate. The constructor sets Save as the node's
 * serializer and adds a context-menu command that copies this node's sixteen settings onto sibling
 * Шлейф nodes. LoopStateSnapshot records each changed sibling's old values so ConfigHistoryManager
 * can undo and redo the copy. Load can read a packed binary block, and it then always hands named
 * values to Deserialize through LoadCfg.ParseFile. Save writes the same fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Constructor.UI;
using Constructor.UIForms;

namespace Constructor.TreeItems
{
	/// <summary>
	/// Тип is the only setting stored as a dependency property, so WPF bindings can set it through
	/// SetValue. Every other setting is a plain backing field behind a CLR property.
	/// </summary>
	[DisplayName("m_имяШС")]
	public class Шлейф : BaseDevContextClass, INotifyPropertyChanged
	{
		/// <summary>
		/// Goes into the tree text and is saved with width 4 and unpacked from 4 bits in binary
		/// form, so it must stay within 0–15 to survive a binary round trip.
		/// </summary>
		public int      inum;

		//Параметры шлейфа
		public static readonly DependencyProperty ТипProperty 							= DependencyProperty.Register("Тип", typeof(ПеречислениеТипШлейфа), typeof(Шлейф), new PropertyMetadata(ТипChanged));

		//Параметры шлейфа ШС
		public ПеречислениеТактикиШСТ    _Тшст;
		public ПеречислениеТипБлокировочногоШСТ    _ТипБлокировочногоШСТ;
		public ПеречислениеКонтрольПоложенияШСТ    _КонтрольПоложенияШСТ;
		public bool _УДП;

		//Параметры шлейфа ШСП
		public ПеречислениеТактикиШСП   _Тшсп;
		public bool _ШПНС;
		public bool _Круглосуточный;
		/// <summary>
		/// Default applies until Load or a setter replaces it; the other timing fields below with
		/// initializers follow the same rule.
		/// </summary>
		public ВремяПерезапросаШС              _ВремяПерезапроса               = ВремяПерезапросаШС._60сек;

		//Параметры шлейфа ШСО
		public ВремяАвтовзятияШСО              _ВремяАвтовзятия                = ВремяАвтовзятияШСО._120сек;
		public ПеречислениеВремяВзятияШСО      _ВремяВзятияШСО                 = ПеречислениеВремяВзятияШСО._15сек;
		public ПеречислениеВремяСнятияШСО _ВремяСнятияШСО;
		private bool _ТихаяТревога;
		private bool _КонтрольСнятого;
		private ПеречислениеТактикиШСО _Тшсо;
		private bool _ОткрытаяДверь;


		/// <summary>
		/// A value set through this wrapper refreshes the tree text twice: once here, and once in
		/// ТипChanged if the value changed. A binding that calls SetValue directly still gets the
		/// refresh through the callback.
		/// </summary>
		public ПеречислениеТипШлейфа Тип
		{
			get
			{
				return (ПеречислениеТипШлейфа)GetValue(Шлейф.ТипProperty);
			}
			set
			{
				SetValue(Шлейф.ТипProperty, value);
				TreeNameUpdate();
			}
		}

		/// <summary>
		/// Registered as the PropertyChangedCallback of ТипProperty, so WPF calls it only when the
		/// stored value actually changes.
		/// </summary>
		private static void ТипChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Шлейф шлейф = obj as Шлейф;
			if (шлейф != null)
			{
				шлейф.TreeNameUpdate();
			}
		}

		public ПеречислениеТактикиШСТ Тшст
		{
			get
			{
				return this._Тшст;
			}
			set
			{
				this._Тшст = value;
				// Unlike Тип, no equality check is made here, so assigning the same value still
				// rebuilds ItemText; the same holds for every setter below.
				TreeNameUpdate();
			}
		}

		public ПеречислениеТипБлокировочногоШСТ ТипБлокировочногоШСТ
		{
			get
			{
				return this._ТипБлокировочногоШСТ;
			}
			set
			{
				this._ТипБлокировочногоШСТ = value;
				TreeNameUpdate();
			}
		}

		public ПеречислениеКонтрольПоложенияШСТ КонтрольПоложенияШСТ
		{
			get
			{
				return this._КонтрольПоложенияШСТ;
			}
			set
			{
				this._КонтрольПоложенияШСТ = value;
				TreeNameUpdate();
			}
		}

		[Description("m_текстШСПУДП")]
		[Display(Name = "m_имяШСПУДП")]
		public bool УДП
		{
			get
			{
				return this._УДП;
			}
			set
			{

				this._УДП = value;
				TreeNameUpdate();
			}
		}

		

		public ПеречислениеТактикиШСП Тшсп
		{
			get
			{
				return this._Тшсп;
			}
			set
			{
				this._Тшсп = value;
				TreeNameUpdate();
			}
		}

		[Description("m_текстШСПШПНС")]
		[Display(Name = "m_имяШСПШПНС")]
		public bool ШПНС
		{
			get
			{
				return this._ШПНС;
			}
			set
			{
				this._ШПНС = value;
				TreeNameUpdate();
			}
		}

		[Description("m_текстШСПКруглосуточный")]
		[Display(Name = "m_имяШСПКруглосуточный")]
		public bool Круглосуточный
		{
			get
			{
				return this._Круглосуточный;
			}
			set
			{
				this._Круглосуточный = value;
				TreeNameUpdate();
			}
		}

		public ВремяПерезапросаШС ВремяПерезапроса
		{
			get
			{
				return this._ВремяПерезапроса;
			}
			set
			{
				this._ВремяПерезапроса = value;
				TreeNameUpdate();
			}
		}

		public ВремяАвтовзятияШСО ВремяАвтовзятия
		{
			get
			{
				return this._ВремяАвтовзятия;
			}
			set
			{
				this._ВремяАвтовзятия = value;
				TreeNameUpdate();
			}
		}

		public ПеречислениеВремяВзятияШСО ВремяВзятияШСО
		{
			get
			{
				return this._ВремяВзятияШСО;
			}
			set
			{
				this._ВремяВзятияШСО = value;
				TreeNameUpdate();
			}
		}

		public ПеречислениеВремяСнятияШСО ВремяСнятияШСО
		{
			get
			{
				return this._ВремяСнятияШСО;
			}
			set
			{
				this._ВремяСнятияШСО = value;
				TreeNameUpdate();
			}
		}

		[Description("m_текстШСОТихаяТревога")]
		[Display(Name = "m_имяШСОТихаяТревога")]
		public bool ТихаяТревога
		{
			get
			{
				return this._ТихаяТревога;
			}
			set
			{
				this._ТихаяТревога = value;
				TreeNameUpdate();
			}
		}

		[Description("m_текстШСОКонтрольСнятого")]
		[Display(Name = "m_имяШСОКонтрольСнятого")]
		public bool КонтрольСнятого
		{
			get
			{
				return this._КонтрольСнятого;
			}
			set
			{
				this._КонтрольСнятого = value;
				TreeNameUpdate();
			}
		}

		public ПеречислениеТактикиШСО Тшсо
		{
			get
			{
				return this._Тшсо;
			}
			set
			{
				this._Тшсо = value;
				TreeNameUpdate();
			}
		}

		[Description("m_текстШСООткрытаяДверь")]
		[Display(Name = "m_имяШСООткрытаяДверь")]
		public bool ОткрытаяДверь
		{
			get
			{
				return this._ОткрытаяДверь;
			}
			set
			{
				this._ОткрытаяДверь = value;
				TreeNameUpdate();
			}
		}


		/// <summary>
		/// The whole node is set up here; no separate initialisation call is needed.
		/// </summary>
		public Шлейф(BaseTreeViewItemClass basedevice, int inum) : base(EnaStatus.Включен)
		{
			serialize = Save;
			contextType = SerializeContextType.Шлейф;
			
			Parent_item = basedevice;
			// inum must be set before TreeNameUpdate below, because the tree name is built from
			// it.
			this.inum = inum;
			Tag = this;
			IconImage = ImageHelper.GetResourceImageSource("m_imgWire16x16");
			TreeNameUpdate();
			FontWeight = FontWeights.Normal;

			// The menu holds a single command, the copy to siblings handled by
			// Mi_ClickРаспространить.
			ContextMenu = new ContextMenu();

			MenuItem mi = new MenuItem();
			mi.Icon = Application.Current.Resources["m_imgDistribute_16x16"];
			mi.Header = Application.Current.Resources["m_имяРаспространить"];
			mi.Click += Mi_ClickРаспространить;
			ContextMenu.Items.Add(mi);

		
		}

		/// <summary>
		/// Copies all sixteen settings of this node onto its sibling Шлейф nodes and records the
		/// copy as one undoable history step. Example: under a parent with five other Шлейф nodes,
		/// where two already match this one and one has CanChangeType false, two snapshots are
		/// taken. Those two are overwritten, and the history text says "на 2 устр.".
		/// </summary>
		private void Mi_ClickРаспространить(object sender, RoutedEventArgs e)
		{
			// Uses the visual-tree Parent, not Parent_item. If this node is not yet attached to a
			// BaseTreeViewItemClass, the handler does nothing.
			BaseTreeViewItemClass parent = this.Parent as BaseTreeViewItemClass;
			if (parent != null)
			{
				// Needed to skip this node in the loop; the source must not snapshot or overwrite
				// itself.
				int currentIndex = parent.Items.IndexOf(this);

				// --- Собираем снапшоты шлейфов куда можно применить ---
				List<LoopStateSnapshot> backupStates = new List<LoopStateSnapshot>();

				for (int i = 0; i < parent.Items.Count; i++)
				{
					if (i == currentIndex) continue;

					Шлейф loop = parent.Items[i] as Шлейф;
					// Non-Шлейф children and nodes whose CanChangeType is false are left untouched
					// and get no snapshot.
					if (loop == null || !loop.CanChangeType) continue;

					// Сохраняем ТОЛЬКО если что-то отличается, чтобы не создавать лишние снапшоты
					if (loop.Тип != this.Тип ||
						loop.УДП != this.УДП ||
						loop.Тшст != this.Тшст ||
						loop.ТипБлокировочногоШСТ != this.ТипБлокировочногоШСТ ||
						loop.КонтрольПоложенияШСТ != this.КонтрольПоложенияШСТ ||
						loop.Тшсп != this.Тшсп ||
						loop.ШПНС != this.ШПНС ||
						loop.Круглосуточный != this.Круглосуточный ||
						loop.ВремяПерезапроса != this.ВремяПерезапроса ||
						loop.ВремяАвтовзятия != this.ВремяАвтовзятия ||
						loop.ВремяВзятияШСО != this.ВремяВзятияШСО ||
						loop.ВремяСнятияШСО != this.ВремяСнятияШСО ||
						loop.ТихаяТревога != this.ТихаяТревога ||
						loop.КонтрольСнятого != this.КонтрольСнятого ||
						loop.Тшсо != this.Тшсо ||
						loop.ОткрытаяДверь != this.ОткрытаяДверь)
					{
						// The snapshot is taken before ApplyLoopParameters runs, so it holds the
						// pre-copy values that undo puts back.
						backupStates.Add(new LoopStateSnapshot(loop));
					}
				}

				// With no differing sibling, no history entry is created, so undo will not stop on
				// a step that changes nothing.
				if (backupStates.Count == 0)
					return; // Нечего распространять — тихо выходим без записи в историю

				int addr = 0;
				try
				{
					// Runtime binding: if the actual object has no readable Адрес, the binder
					// exception is swallowed and the text shows 0.
					addr = ((dynamic)this).Адрес; // Адрес нужен только для текста в истории
				}
				catch { }

				// The count shown is the number of siblings that actually changed, not the number
				// of siblings.
				string description = $"распространения параметров шлейфа №{addr} на {backupStates.Count} устр.";

				// --- Применяем ---
				ApplyLoopParameters(backupStates, this);

				// --- Готовим замыкания ---
				Шлейф currentSource = this;

				// Undo writes each sibling's captured values back; it does not touch the source
				// node.
				Action undoAction = () =>
				{
					foreach (LoopStateSnapshot snapshot in backupStates)
					{
						snapshot.Restore();
					}
				};

				// Redo reads the source's values at redo time, not a saved copy. If the source was
				// edited after the first copy, redo spreads the newer values.
				Action redoAction = () =>
				{
					// Повторяем от текущего источника — его параметры могли измениться
					ApplyLoopParameters(backupStates, currentSource);
				};

				// --- Регистрируем команду в истории ---
				ConfigHistoryManager.PlaceCommand(
					description,
					undoAction,
					redoAction,
					IconImage
				);
			}
		}

		
		// Применяет параметры из источника ко всем целевым шлейфам
		private static void ApplyLoopParameters(List<LoopStateSnapshot> targets, Шлейф source)
		{
			// Тип is assigned first and each later assignment calls TreeNameUpdate again. Every
			// target ends with a tree name that matches all copied values.
			foreach (LoopStateSnapshot snapshot in targets)
			{
				snapshot.TargetLoop.Тип = source.Тип;
				snapshot.TargetLoop.УДП = source.УДП;
				snapshot.TargetLoop.Тшст = source.Тшст;
				snapshot.TargetLoop.ТипБлокировочногоШСТ = source.ТипБлокировочногоШСТ;
				snapshot.TargetLoop.КонтрольПоложенияШСТ = source.КонтрольПоложенияШСТ;
				snapshot.TargetLoop.Тшсп = source.Тшсп;
				snapshot.TargetLoop.ШПНС = source.ШПНС;
				snapshot.TargetLoop.Круглосуточный = source.Круглосуточный;
				snapshot.TargetLoop.ВремяПерезапроса = source.ВремяПерезапроса;
				snapshot.TargetLoop.ВремяАвтовзятия = source.ВремяАвтовзятия;
				snapshot.TargetLoop.ВремяВзятияШСО = source.ВремяВзятияШСО;
				snapshot.TargetLoop.ВремяСнятияШСО = source.ВремяСнятияШСО;
				snapshot.TargetLoop.ТихаяТревога = source.ТихаяТревога;
				snapshot.TargetLoop.КонтрольСнятого = source.КонтрольСнятого;
				snapshot.TargetLoop.Тшсо = source.Тшсо;
				snapshot.TargetLoop.ОткрытаяДверь = source.ОткрытаяДверь;
			}
		}
				
		/// <summary>
		/// Called from every setter, from the constructor and from Deserialize, so ItemText always
		/// reflects the current Тип and inum.
		/// </summary>
		private void TreeNameUpdate()
		{
			ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, inum);
		}
		

		/// <summary>
		/// Callback for LoadCfg.ParseFile. It returns true when the name is one this node handles
		/// and false otherwise. Enum fields other than Тип and Тшст are unboxed to int first, which
		/// works when ParseElement yields a boxed int. Booleans are parsed from the string form; a
		/// non-string result becomes null, and Boolean.Parse throws on null.
		/// </summary>
		bool Deserialize(string name, string value)
		{
			if (name == "Наименование")
			{
				Наименование = (string)LoadCfg.ParseElement(value);
			}
			else if (name == "inum")
			{
				inum = (int)LoadCfg.ParseElement(value);
			}			
			else if(name == "Тип")
			{
				Тип = (ПеречислениеТипШлейфа)LoadCfg.ParseElement(value);
			}
			else if (name == "Тшст")
			{
				Тшст = (ПеречислениеТактикиШСТ)LoadCfg.ParseElement(value);
			}
			else if (name == "ТипБлокировочногоШСТ")
			{
				ТипБлокировочногоШСТ = (ПеречислениеТипБлокировочногоШСТ)(int)LoadCfg.ParseElement(value);
			}
			else if (name == "КонтрольПоложенияШСТ")
			{
				КонтрольПоложенияШСТ = (ПеречислениеКонтрольПоложенияШСТ)(int)LoadCfg.ParseElement(value);
			}
			else if (name == "УДП")
			{
				УДП = Boolean.Parse(LoadCfg.ParseElement(value) as string);
			}
			else if (name == "Тшсп")
			{
				Тшсп = (ПеречислениеТактикиШСП)(int)LoadCfg.ParseElement(value);
			}
			else if (name == "ШПНС")
			{
				ШПНС = Boolean.Parse(LoadCfg.ParseElement(value) as string);
			}
			else if (name == "Круглосуточный")
			{
				Круглосуточный = Boolean.Parse(LoadCfg.ParseElement(value) as string);
			}
			else if (name == "ВремяПерезапроса")
			{
				ВремяПерезапроса = (ВремяПерезапросаШС)(int)LoadCfg.ParseElement(value);
			}
			else if (name == "ВремяАвтовзятия")
			{
				ВремяАвтовзятия = (ВремяАвтовзятияШСО)(int)LoadCfg.ParseElement(value);
			}
			else if (name == "ВремяВзятияШСО")
			{
				ВремяВзятияШСО = (ПеречислениеВремяВзятияШСО)(int)LoadCfg.ParseElement(value);
			}
			else if (name == "ВремяСнятияШСО")
			{
				ВремяСнятияШСО = (ПеречислениеВремяСнятияШСО)(int)LoadCfg.ParseElement(value);
			}
			else if (name == "ТихаяТревога")
			{
				ТихаяТревога = Boolean.Parse(LoadCfg.ParseElement(value) as string);
			}
			else if (name == "КонтрольСнятого")
			{
				КонтрольСнятого = Boolean.Parse(LoadCfg.ParseElement(value) as string);
			}
			else if (name == "Тшсо")
			{
				Тшсо = (ПеречислениеТактикиШСО)(int)LoadCfg.ParseElement(value);
			}
			else if (name == "ОткрытаяДверь")
			{
				ОткрытаяДверь = Boolean.Parse(LoadCfg.ParseElement(value) as string);
			}
			else if(FieldNameHelper.GetEnumName(contextType) == name)
			{
				this.TreeNameUpdate();
			}
			else if (FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
			{
				this.TreeNameUpdate();
			}
			else
			{
				
				return false;
			}

			return true;
		}

		/// <summary>
		/// Clears children first, so any nodes already under this one are discarded before loading.
		/// </summary>
		public void Load(bool binSerialize)
		{
			Items.Clear();

			if (binSerialize)
			{
				// The 16 matches the width Save passes for Наименование.
				Наименование = LoadCfg.ReadString(16);
				// Fields must be unpacked in exactly the order Save writes them. The fixed-width
				// fields here take 4+1+1+1+9+9+8+9+1+1+1 = 45 bits; the six Unpack<T> calls use
				// whatever width Unpack<T> picks for each enum.
				BitField64 bitField   = LoadCfg.ExtractData();
				inum = bitField.Unpack(4);
				Тип = bitField.Unpack<ПеречислениеТипШлейфа>();
				Тшст = bitField.Unpack<ПеречислениеТактикиШСТ>();
				ТипБлокировочногоШСТ = bitField.Unpack<ПеречислениеТипБлокировочногоШСТ>();
				КонтрольПоложенияШСТ = bitField.Unpack<ПеречислениеКонтрольПоложенияШСТ>();
				УДП = bitField.Unpack(1) != 0;
				Тшсп = bitField.Unpack<ПеречислениеТактикиШСП>();
				ШПНС = bitField.Unpack(1) != 0;
				Круглосуточный = bitField.Unpack(1) != 0;
				ВремяПерезапроса = (ВремяПерезапросаШС)bitField.Unpack(9);
				ВремяАвтовзятия = (ВремяАвтовзятияШСО)bitField.Unpack(9);
				ВремяВзятияШСО = (ПеречислениеВремяВзятияШСО)bitField.Unpack(8);
				ВремяСнятияШСО = (ПеречислениеВремяСнятияШСО)bitField.Unpack(9);
				ТихаяТревога = bitField.Unpack(1) != 0;
				КонтрольСнятого = bitField.Unpack(1) != 0;
				Тшсо = bitField.Unpack<ПеречислениеТактикиШСО>();
				ОткрытаяДверь = bitField.Unpack(1) != 0;
			}

			// Runs in both modes. After a binary read, any named values that follow still pass
			// through Deserialize and can override the unpacked ones.
			LoadCfg.ParseFile(new LoadCfg.ValueReceptedCallBack(Deserialize));
		}

		/// <summary>
		/// Assigned to serialize in the constructor. The PutElement order and widths here define
		/// the layout that Load's binary branch unpacks.
		/// </summary>
		public void Save()
		{

			SaveCfg.OpenRootObject(this);
			SaveCfg.PutElement("Наименование", Наименование, 16);
			SaveCfg.PutElement("inum", inum, 4);
			SaveCfg.PutElement("Тип", Тип);
			SaveCfg.PutElement("Тшст", Тшст);
			SaveCfg.PutElement("ТипБлокировочногоШСТ", ТипБлокировочногоШСТ);
			SaveCfg.PutElement("КонтрольПоложенияШСТ", КонтрольПоложенияШСТ);
			SaveCfg.PutElement("УДП", УДП);
			SaveCfg.PutElement("Тшсп", Тшсп);
			SaveCfg.PutElement("ШПНС", ШПНС);
			SaveCfg.PutElement("Круглосуточный", Круглосуточный);
			SaveCfg.PutElement("ВремяПерезапроса", (int)ВремяПерезапроса, 9);
			SaveCfg.PutElement("ВремяАвтовзятия", (int)ВремяАвтовзятия, 9);
			SaveCfg.PutElement("ВремяВзятияШСО", (int)ВремяВзятияШСО, 8);
			SaveCfg.PutElement("ВремяСнятияШСО", (int)ВремяСнятияШСО, 9);
			SaveCfg.PutElement("ТихаяТревога", ТихаяТревога);
			SaveCfg.PutElement("КонтрольСнятого", КонтрольСнятого);
			SaveCfg.PutElement("Тшсо", Тшсо);
			SaveCfg.PutElement("ОткрытаяДверь", ОткрытаяДверь);
			// Children are written inside this node's root object, after its own fields and before
			// CloseRootObject.
			for (int i = 0; i < Items.Count; i++)
			{
				SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
			}
			SaveCfg.CloseRootObject();

		}

		// Снапшот состояния шлейфа для истории
		public class LoopStateSnapshot
		{
			/// <summary>
			/// Fields are dynamic, so Restore's assignments to typed properties are converted at
			/// run time from the boxed enum or bool captured here.
			/// </summary>
			private readonly dynamic _тип;
			private readonly dynamic _удп;
			private readonly dynamic _тшст;
			private readonly dynamic _типБлокировочногоШСТ;
			private readonly dynamic _контрольПоложенияШСТ;
			private readonly dynamic _тшсп;
			private readonly dynamic _шпнс;
			private readonly bool _круглосуточный;
			private readonly dynamic _времяПерезапроса;
			private readonly dynamic _времяАвтовзятия;
			private readonly dynamic _времяВзятияШСО;
			private readonly dynamic _времяСнятияШСО;
			private readonly bool _тихаяТревога;
			private readonly bool _контрольСнятого;
			private readonly dynamic _тшсо;
			private readonly bool _открытаяДверь;

			/// <summary>
			/// Refers to the live node, so Restore and ApplyLoopParameters change the tree item
			/// itself, not a copy.
			/// </summary>
			public Шлейф TargetLoop { get; }

			/// <summary>
			/// Captures values at construction time only; later edits to the node do not change the
			/// snapshot.
			/// </summary>
			public LoopStateSnapshot(Шлейф loop)
			{
				TargetLoop = loop;
				_тип = loop.Тип;
				_удп = loop.УДП;
				_тшст = loop.Тшст;
				_типБлокировочногоШСТ = loop.ТипБлокировочногоШСТ;
				_контрольПоложенияШСТ = loop.КонтрольПоложенияШСТ;
				_тшсп = loop.Тшсп;
				_шпнс = loop.ШПНС;
				_круглосуточный = loop.Круглосуточный;
				_времяПерезапроса = loop.ВремяПерезапроса;
				_времяАвтовзятия = loop.ВремяАвтовзятия;
				_времяВзятияШСО = loop.ВремяВзятияШСО;
				_времяСнятияШСО = loop.ВремяСнятияШСО;
				_тихаяТревога = loop.ТихаяТревога;
				_контрольСнятого = loop.КонтрольСнятого;
				_тшсо = loop.Тшсо;
				_открытаяДверь = loop.ОткрытаяДверь;
			}

			/// <summary>
			/// Reapplies values in the same order ApplyLoopParameters uses, with Тип first, so each
			/// setter's tree-name refresh ends on the restored state.
			/// </summary>
			public void Restore()
			{
				TargetLoop.Тип = _тип;
				TargetLoop.УДП = _удп;
				TargetLoop.Тшст = _тшст;
				TargetLoop.ТипБлокировочногоШСТ = _типБлокировочногоШСТ;
				TargetLoop.КонтрольПоложенияШСТ = _контрольПоложенияШСТ;
				TargetLoop.Тшсп = _тшсп;
				TargetLoop.ШПНС = _шпнс;
				TargetLoop.Круглосуточный = _круглосуточный;
				TargetLoop.ВремяПерезапроса = _времяПерезапроса;
				TargetLoop.ВремяАвтовзятия = _времяАвтовзятия;
				TargetLoop.ВремяВзятияШСО = _времяВзятияШСО;
				TargetLoop.ВремяСнятияШСО = _времяСнятияШСО;
				TargetLoop.ТихаяТревога = _тихаяТревога;
				TargetLoop.КонтрольСнятого = _контрольСнятого;
				TargetLoop.Тшсо = _тшсо;
				TargetLoop.ОткрытаяДверь = _открытаяДверь;
			}
		}
	}
}

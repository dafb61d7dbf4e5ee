/*
 * Holds the settings of one control group as WPF dependency properties whose CLR setters also
 * raise INotifyPropertyChanged, so both kinds of listener see edits made through the setters. The
 * constructor sets the type and name, creates an empty accessor list, takes its ID from
 * UIHelpers.GetValidControlGroupID and loads an icon from application resources. DisplayName is
 * built on each read from Тип, ControlGroupID and Наименование, and the setters of those three
 * re-announce it. Objects that refer to the group are tracked through AddAccessor and
 * RemoveAccessor, and CanChangeType stays true only while no accessor and no counted dependency
 * remain.
 */
using Constructor.UI;
using Constructor.UIForms;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;

namespace Constructor.DeskItems
{
	public class ГруппаУправления : DependencyObject, System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		// Назначение группы управления зоны.
		public static readonly DependencyProperty НазначениеProperty = DependencyProperty.Register("Назначение", typeof(ПеречислениеНазначениеГруппыУправленияЗоны), typeof(ГруппаУправления));
		/// <summary>
		/// The dependency property is registered as Назначение, but PropertyChanged announces the
		/// change as НазначениеЗон, the CLR name.
		/// </summary>
		[Display(Name = "m_имяНазначение")]
		public ПеречислениеНазначениеГруппыУправленияЗоны НазначениеЗон
		{
			get { return (ПеречислениеНазначениеГруппыУправленияЗоны)GetValue(НазначениеProperty); }
			set
			{
				// A binding or style that writes through НазначениеProperty calls SetValue
				// directly and skips this setter, so PropertyChanged is raised only for
				// assignments in code; the same holds for every property below.
				SetValue(НазначениеProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("НазначениеЗон"));
			}
		}


		public static readonly DependencyProperty DependencyItemsCountProperty = DependencyProperty.Register("DependencyItemsCount", typeof(int), typeof(ГруппаУправления));
		/// <summary>
		/// Nothing in this class changes the count; it starts at the int default 0, and setting it
		/// does not announce CanChangeType.
		/// </summary>
		public int DependencyItemsCount
		{
			get
			{
				return (int)GetValue(DependencyItemsCountProperty);
			}
			set
			{
				SetValue(DependencyItemsCountProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("DependencyItemsCount"));
			}
		}

		/// <summary>
		/// Computed on each read and never announced under its own name, so a reader must query it
		/// again after the count or the accessor list changes.
		/// </summary>
		public bool CanChangeType { get { return DependencyItemsCount == 0 && ParentAccessorsList.Count == 0; } }

		// Icon source
		public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(ГруппаУправления));
		[System.ComponentModel.Bindable(true)]
		public ImageSource IconImage
		{
			get { return (ImageSource)GetValue(IconImageProperty); }
			set
			{
				SetValue(IconImageProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IconImage"));
			}
		}

		// Group ID
		public static readonly DependencyProperty ControlGroupIDProperty = DependencyProperty.Register("ControlGroupID", typeof(int), typeof(ГруппаУправления));
		public int ControlGroupID
		{
			get { return (int)GetValue(ControlGroupIDProperty); }
			// DisplayName shows the ID, so its change is announced as well.
			set
			{
				SetValue(ControlGroupIDProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ControlGroupID"));
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("DisplayName"));
			}
		}

		// Объекты. управляющие данной группой
		public static readonly DependencyProperty ParentAccessorsListProperty = DependencyProperty.Register("ParentAccessorsList", typeof(List<object>), typeof(ГруппаУправления));
		/// <summary>
		/// Add and Remove on this List raise nothing by themselves, so edits go through AddAccessor
		/// and RemoveAccessor to announce them; assigning a whole new list here announces nothing.
		/// </summary>
		public List<object> ParentAccessorsList
		{
			get { return (List<object>)GetValue(ParentAccessorsListProperty); }
			set { SetValue(ParentAccessorsListProperty, value); }
		}


		/// <summary>
		/// List.Remove drops only the first equal entry and does nothing if the accessor is absent,
		/// yet the notification is raised in every case.
		/// </summary>
		public void RemoveAccessor(object accessor)
		{
			ParentAccessorsList.Remove(accessor);
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ParentAccessorsList"));
		}
		/// <summary>
		/// A null accessor is skipped but still triggers the notification; duplicates are not
		/// checked, so an accessor added twice needs two RemoveAccessor calls before CanChangeType
		/// can become true.
		/// </summary>
		public void AddAccessor(object accessor)
		{
			if(accessor != null)
			ParentAccessorsList.Add(accessor);
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ParentAccessorsList"));
		}



		// Тип группы (Зоны или Управления)
		public static readonly DependencyProperty ТипProperty = DependencyProperty.Register("Тип", typeof(ПеречислениеТипыГруппУправления), typeof(ГруппаУправления));
		public ПеречислениеТипыГруппУправления Тип
		{
			get
			{
				return (ПеречислениеТипыГруппУправления)GetValue(ТипProperty);
			}
			set
			{
				SetValue(ТипProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Тип"));
				// DisplayName includes the type name, so it is re-announced.
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("DisplayName"));
			}
		}

		// Снять/Поставить
		public static readonly DependencyProperty СнятьПоставитьProperty = DependencyProperty.Register("СнятьПоставить", typeof(bool), typeof(ГруппаУправления));
		public bool СнятьПоставить
		{
			get
			{
				return (bool)GetValue(СнятьПоставитьProperty);
			}
			set
			{
				SetValue(СнятьПоставитьProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("СнятьПоставить"));
			}
		}

		// Пуск/Останов
		public static readonly DependencyProperty ПускОстановProperty = DependencyProperty.Register("ПускОстанов", typeof(bool), typeof(ГруппаУправления));
		public bool ПускОстанов
		{
			get
			{
				return (bool)GetValue(ПускОстановProperty);
			}
			set
			{
				SetValue(ПускОстановProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ПускОстанов"));
			}
		}

		// Автоматика откл/вкл
		public static readonly DependencyProperty АвтоматикаОтклВклProperty = DependencyProperty.Register("АвтоматикаОтклВкл", typeof(bool), typeof(ГруппаУправления));
		public bool АвтоматикаОтклВкл
		{
			get
			{
				return (bool)GetValue(АвтоматикаОтклВклProperty);
			}
			set
			{
				SetValue(АвтоматикаОтклВклProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("АвтоматикаОтклВкл"));
			}
		}

		// Сбросить
		public static readonly DependencyProperty СброситьProperty = DependencyProperty.Register("Сбросить", typeof(bool), typeof(ГруппаУправления), new PropertyMetadata(true));
		/// <summary>
		/// Unlike the other flags, which start false, this one defaults to true through its
		/// PropertyMetadata.
		/// </summary>
		public bool Сбросить
		{
			get
			{
				return (bool)GetValue(СброситьProperty);
			}
			set
			{
				SetValue(СброситьProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Сбросить"));
			}
		}

		public static readonly DependencyProperty НаименованиеProperty = DependencyProperty.Register("Наименование", typeof(string), typeof(ГруппаУправления));
		public string Наименование
		{
			get
			{
				return (string)GetValue(НаименованиеProperty);
			}
			set
			{
				SetValue(НаименованиеProperty, value);
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Наименование"));
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("DisplayName"));
			}
		}
		/// <summary>
		/// Joins four space-separated parts: the m_имяГр resource string, the localized name of
		/// Тип, the ID padded by D3 to at least three digits (7 becomes 007, 1234 stays 1234) and
		/// Наименование.
		/// </summary>
		public string DisplayName { get { return $"{(string)Application.Current.Resources["m_имяГр"]} {FieldNameHelper.GetLocalizedName(Тип)} {ControlGroupID.ToString("D3")} {Наименование}"; } }


		public ГруппаУправления(ПеречислениеТипыГруппУправления Тип = ПеречислениеТипыГруппУправления.Зоны, string Наименование = "...")
		{
			this.Тип = Тип;
			this.Наименование = Наименование;
			this.ParentAccessorsList = new List<object>();
			this.ControlGroupID = UIHelpers.GetValidControlGroupID();

			// The resource must be an Image control: a missing key casts to null and fails with
			// NullReferenceException on Source, any other type throws InvalidCastException.
			IconImage = ((System.Windows.Controls.Image)Application.Current.Resources["m_imgDirection_16x16"]).Source;
		}
	}
}

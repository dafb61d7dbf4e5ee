/*
 * Rebuilds a configuration object tree from saved data. A file path is read as text: "[Type]=id"
 * block headers, "name=value" lines and "[\Type]" closing lines. A byte array is read as a compact
 * binary image of the same records. Deserialize resets the shared state and reads up to the first
 * Конфигурация record. ParseFile then dispatches each record: new items join the item on top of
 * rootsstack and are registered in rootsIDHelper, whose positions must match the ids in the data.
 * Desk link records look up earlier items by those ids. All state is static, so only one load can
 * be in progress at a time.
 */
using Constructor.TreeItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;
using Constructor.Desk;
using System.IO;

namespace Constructor.UI
{
	public static class LoadCfg
	{
		/// <summary>
		/// In text mode this counts the newlines consumed; in binary mode ParseNextObject sets it
		/// to the stream's byte position after the last read.
		/// </summary>
		static int LineNum;
		/// <summary>
		/// Set by the OpenFile overload: true for a byte array, false for a file path. Nearly every
		/// parse step branches on it.
		/// </summary>
		static bool binSerialize = false;
		/// <summary>
		/// Receives the extra byte that desk block headers carry in binary mode. Reading it puts
		/// the stream at the start of the next record.
		/// </summary>
		static byte deskcounter;

		/// <summary>
		/// Reads records until the first Конфигурация header or the end of the stream. IsRootEnds
		/// counts Конфигурация as a root end, so the loop stops right after that header. At most
		/// one configuration is read, and null is returned when none is found.
		/// </summary>
		static Конфигурация Deserialize()
		{
            lastReportedPercent = -1; // Сброс процента при начале нового файлы
            Конфигурация CurrentConfig = null;
			// The reader is created with leaveOpen false, so closing it also closes stream. UTF-8
			// governs ReadChars.
			reader = new BinaryReader(stream,Encoding.UTF8,false);
			// Ids are positions in rootsIDHelper, so it must start empty. The configuration then
			// gets index 0 and passes its id check only when its header carries 0.
			combRoots.Clear();
			rootsIDHelper.Clear();
			rootsstack.Clear();
			wpZones.Clear();
			wpDirections.Clear();
			wpChapters.Clear();
			wpControlGroups.Clear();
			wpIDs.Clear();
			LineNum = 0;
			SerializeContextType r;
			do
			{
				string Name, Value;
				r = ParseNextObject(out Name, out Value);
				if (r == SerializeContextType.Конфигурация)
				{
					CurrentConfig = new Конфигурация();

					// The configuration is pushed and registered before it loads, so it is the
					// stack top that ППК records take as their owner.
					CheckStack(CurrentConfig, Name, Value);
					if (binSerialize)
						CurrentConfig.Deserialize(null, null);
					else
						CurrentConfig.Load();
				}

			} while (!IsRootEnds(r));

			return CurrentConfig;
		}
		/// <summary>
		/// Binary-mode load from memory. Unlike the path overload, a missing configuration comes
		/// back as null rather than an exception. The reader and stream stay in the static fields
		/// after return, for CloseFile to release.
		/// </summary>
		public static Конфигурация OpenFile(byte[] data)
		{
            ProgressManager.Show(); // 🔹 Запускаем индикатор
            try
            {
                binSerialize = true;
                stream = new MemoryStream(data);
                return Deserialize();
            }
            finally
            {
                ProgressManager.Close(); // 🔹 Скрываем индикатор
            }			
		}
		/// <summary>
		/// Text-mode load from a path. A file without a Конфигурация header throws. A loaded
		/// configuration gets EditorText set from UIHelpers.GetUserIdentityRobust. The finally
		/// block closes the progress indicator even when File.Open throws.
		/// </summary>
		public static Конфигурация OpenFile(String FileName)
		{
            ProgressManager.Show(); // 🔹 Запускаем индикатор
            try
            {
                binSerialize = false;
                stream = File.Open(FileName, FileMode.Open, FileAccess.Read);
                var конфигурация = Deserialize();
                if (конфигурация == null)
                    throw new Exception("Неправильный файл конфигурации");
                конфигурация.EditorText = UI.UIHelpers.GetUserIdentityRobust();
                return конфигурация;
            }
            finally
            {
                ProgressManager.Close(); // 🔹 Скрываем индикатор
            }
		}
		public static int CurrentLine { get { return LineNum; } }

		/// <summary>
		/// Always throws, so callers can write Error(...) where no return value follows.
		/// </summary>
		public static void Error(String name, string value)
		{
			throw new Exception(String.Format("Не предвиденное значение в файле конфигурации: name = \"{0}\", value = \"{1}\"!", name, value));
		}

		/// <summary>
		/// A Конфигурация header counts as a root end as well as the end of file, so both reading
		/// loops stop at either one.
		/// </summary>
		public static bool IsRootEnds(SerializeContextType contextType)
		{
			if (contextType == SerializeContextType.Конфигурация || contextType == SerializeContextType.КонецФайла)
				return true;
			return false;
		}

		
		/// <summary>
		/// Checks only the "0x" prefix on text that ParseElement has already lowered. Bad digits
		/// surface later as an exception from Int16.Parse, and a bare "0x" falls through to null.
		/// </summary>
		private static bool IsHexadecimal(string text)
		{
			if (text.Length <= 2)
				return false;
			if (text[0] != '0' || text[1] != 'x')
				return false;
			return true;
		}

		/// <summary>
		/// Only an optional minus and digits, the whole string, pass; anything else is left to
		/// ParseElement's null.
		/// </summary>
		private static bool IsDecimal(string text)
		{
			if (Regex.IsMatch(text, @"^-?[0-9]{1,}$"))
				return true;
			else
				return false;
		}
		public static UInt16 ReadUInt16()
		{
			return reader.ReadUInt16();
		}
		/// <summary>
		/// Widens the single byte it reads to UInt16; exactly one byte is consumed.
		/// </summary>
		public static UInt16 ReadUInt8()
		{
			return reader.ReadByte();
		}
		public static String ReadString(int len)
		{
			return FileHelper.ReadLine(reader, len);
		}
		
		/// <summary>
		/// A size byte of 0 means no payload: null is returned and only that byte is consumed.
		/// Otherwise a full 8-byte UInt64 always follows, whatever the size, and is wrapped
		/// together with that size.
		/// </summary>
		public static BitField64 ExtractData()
		{
			var Size = reader.ReadByte();
			if (Size>0)
				return new BitField64(reader.ReadUInt64(), Size);
			return null;
		}
		public static byte[] ReadBytes(int count)
		{
			return reader.ReadBytes(count);
		}
		public static char[] ReadChars(int count)
		{
			return reader.ReadChars(count);
		}
		/// <summary>
		/// A negative index gives null. An index at or beyond the registry count throws
		/// ArgumentOutOfRangeException from the list.
		/// </summary>
		public static object ElementAt(int index)
		{
			if (index < 0)
				return null;
			return rootsIDHelper[index];
		}

		/// <summary>
		/// Takes 8 bytes as an Int64 in the machine's byte order and hands it to
		/// DateTime.FromBinary. If fewer than 8 bytes remain, BitConverter throws.
		/// </summary>
		public static DateTime ReadDate()
		{	
			return DateTime.FromBinary(BitConverter.ToInt64(reader.ReadBytes(8), 0));
		}
		

		/// <summary>
		/// Quoted text returns the text between the quotes, each \q turned back into the quote
		/// SaveCfg escaped. Hex is parsed as Int16, so "0xffff" gives -1, not 65535. Anything else
		/// that does not parse returns null, and callers that cast with (int) then throw.
		/// </summary>
		public static object ParseElement(string Value)
		{
			if (Value.Length >= 2 && Value[0] == '\"' && Value[Value.Length - 1] == '\"')
				return Value.Replace("\"", "").Replace("\\q", "\"");
			// Lowering lets an upper-case "0X" prefix pass IsHexadecimal. Quoted text has already
			// returned above with its case intact.
			Value = Value.ToLower();
			if (IsHexadecimal(Value))
			{
				Value = Value.Remove(0, 2);
				// Example: "0x7fff" gives 32767 and "0x8000" gives -32768. More than four hex
				// digits overflow Int16 and throw.
				return (int)Int16.Parse(Value, NumberStyles.HexNumber);
			}
			else if (IsDecimal(Value))
				return Int32.Parse(Value);
			else
				return null;
		}


		/// <summary>
		/// Like CheckStack, but attaches the item to no parent. It also appends the item to
		/// combRoots, as null when the item is not a Клапан.
		/// </summary>
		static private void CheckValveStack(Object val, String name, String number)
		{
			rootsstack.Push(val);
			rootsIDHelper.Add(val);
			combRoots.Add(val as Клапан);
			// The id in the data must equal the item's position, found by IndexOf on the object
			// just added. A mismatch throws through Error.
			if ((int)ParseElement(number) != ElementAt(val))
				Error(name, number);
		}

		/// <summary>
		/// Cleared by Deserialize. Within this class, only CheckValveStack adds to it.
		/// </summary>
		static public List<BaseTreeViewItemClass>  combRoots = new List<BaseTreeViewItemClass>();
		
		/// <summary>
		/// Adds a new tree item to the Items of the item on top of rootsstack, makes it the new top
		/// and registers it. When the stack is not empty, its top must be a BaseTreeViewItemClass.
		/// </summary>
		static private void CheckStack(Object val, String name, String number)
		{
			if (rootsstack.Count > 0)
				(rootsstack.Peek() as BaseTreeViewItemClass).Items.Add(val as BaseTreeViewItemClass);
			rootsstack.Push(val);
			rootsIDHelper.Add(val);

			// Example: with the configuration at index 0, a following "[ППК]=1" passes, while
			// "[ППК]=2" in its place throws through Error.
			if ((int)ParseElement(number) != ElementAt(val))
				Error(name, number);
		}

		
		/// <summary>
		/// Opens a desk link block by pushing and registering a SerializeContextTypeHelper that
		/// holds the record type and id. The link records that follow pop it to reach the desk
		/// object beneath.
		/// </summary>
		static private void CheckDeskStack(SerializeContextType type, String name, String number)
		{
			SerializeContextTypeHelper valctx = new SerializeContextTypeHelper(type, (int)ParseElement(number));
			rootsstack.Push(valctx);
			rootsIDHelper.Add(valctx);

			if ((int)ParseElement(number) != ElementAt(valctx))
				Error(name, number);
		}

		/// <summary>
		/// Registers a desk object without attaching it to a tree parent. It is filed into the
		/// first wp list whose type matches; an object of none of these types is only stacked and
		/// registered.
		/// </summary>
		static private void CheckDeskStack(object val, String name, String number)
		{
			rootsstack.Push(val);
			rootsIDHelper.Add(val);
			if (val as DeskZone != null)
				wpZones.Add(val as DeskZone);
			else if (val as DeskDirection != null)
				wpDirections.Add(val as DeskDirection);
			else if (val as DeskChapter != null)
				wpChapters.Add(val as DeskChapter);
			else if (val as DeskControlGroup != null)
				wpControlGroups.Add(val as DeskControlGroup);
			else if (val as DeskID != null)
				wpIDs.Add(val as DeskID);
			if ((int)ParseElement(number) != ElementAt(val))
				Error(name, number);
		}

		
		/// <summary>
		/// Called for every value and node end. Returning false makes ParseFile throw through
		/// Error.
		/// </summary>
		public delegate bool ValueReceptedCallBack(String name, string value);

		/// <summary>
		/// Deserialize resets this to -1, so the first record of a load always reports. Later
		/// records report only when the whole percent changes: in a 2000-byte stream, positions
		/// 1000 to 1019 all give 50 and update once.
		/// </summary>
		private static int lastReportedPercent = -1;
		/// <summary>
		/// Reads records until a node closes or a root end is reached, creating objects and desk
		/// links along the way. It returns the record type that stopped it: КонецУзла when a
		/// non-helper node closes, otherwise Конфигурация or КонецФайла.
		/// </summary>
		public static SerializeContextType ParseFile(ValueReceptedCallBack vrcallback)
		{
			SerializeContextType contextType;
			do
			{
				String Name, Value;

				contextType = ParseNextObject(out Name, out Value);

                // 🔹 Обновляем процент загрузки файла (ParseFile)
                if (stream != null && stream.Length > 0)
                {
                    int percent = (int)((stream.Position / (double)stream.Length) * 100);
                    if (percent != lastReportedPercent)
                    {
                        lastReportedPercent = percent;
                        ProgressManager.Update(percent, $"Выполнение процесса... {percent}%");
                    }
                }

                switch (contextType)
				{
					#region обработка кода
					case SerializeContextType.КонецУзла:
					{
						if (!vrcallback(Name, Value))
							Error(Name, Value);

						var stackitem = rootsstack.Pop() as SerializeContextTypeHelper; //Объект считывания в стеке (Прибор приемно-объекный следующий)
						// Every node end pops the stack top. The call keeps parsing only when that
						// top is a desk context helper whose type name matches the closing name.
						// In binary mode, where Name is just the enum name of КонецУзла, any of
						// the eight helper types that CheckDeskStack pushes also keeps it going.
						// Anything else, such as a tree item, ends this call.
						if (stackitem == null || !(FieldNameHelper.GetEnumName(stackitem.type) == Name || (binSerialize && contextType == SerializeContextType.КонецУзла && (
							stackitem.type == SerializeContextType.DeskZoneContext ||
							stackitem.type == SerializeContextType.DeskIDContext ||
							stackitem.type == SerializeContextType.DeskDirectionDependenciesContext ||
							stackitem.type == SerializeContextType.DeskDirectionControlNodesContext ||
							stackitem.type == SerializeContextType.DeskControlContext ||
							stackitem.type == SerializeContextType.DeskChapterDirectionContext ||
							stackitem.type == SerializeContextType.DeskChapterFlorContext ||
							stackitem.type == SerializeContextType.DeskChapterTechFlorContext))))
							return contextType;
						break;


					}
					case SerializeContextType.Значение:
					{
						if (!vrcallback(Name, Value))
							Error(Name, Value);
						break;
					}
					// The owner is cast to Конфигурация, so a ППК gets a non-null owner only when
					// the configuration is the stack top.
					case SerializeContextType.ППК:
					{
						var val = new ПриборПриемноКонтрольный(rootsstack.Peek() as Конфигурация);
						// CheckStack runs before Load, so the item takes the next id and sits on
						// top of the stack. Records read before it is popped then find it as their
						// parent.
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.БАЛ:
					{
						var val = new БлокАдреснойЛинии(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.БДУ:
					{
						var val = new БлокДымоудаления(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.БК:
					{
						var val = new БлокКлючей(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.БПТ:
					{
						var val = new БлокПожаротушения(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.БР:
					{
						var val = new БлокРеле(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.БУ:
					{
						var val = new БлокУправления(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.БШ:
					{
						var val = new БлокШлейфов(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.РИП:
					{
						var val = new БлокРезервированногоПитания(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.АдресныйИзвещатель:
					{
						var val = new АдресныйИзвещатель(rootsstack.Peek() as BaseTreeViewItemClass, 0, ПеречислениеТипАИ.Отключен, ПеречислениеИсполнениеАИ.Дымовой);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.ВТС:
					{
						var val = new ВТС(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Ключ:
					{
						var val = new Ключ(rootsstack.Peek() as BaseTreeViewItemClass, 0);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.ПусковаяЦепь:
					{
						var val = new ПусковаяЦепь(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Реле:
					{
						var val = new Реле(rootsstack.Peek() as BaseTreeViewItemClass, 0);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Тампер:
					{
						var val = new Тампер(rootsstack.Peek() as BaseTreeViewItemClass, ПеречислениеТипТампера.Отключен);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Шлейф:
					{
						var val = new Шлейф(rootsstack.Peek() as BaseTreeViewItemClass, 0);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Клапан:
					{
						var val = new Клапан(rootsstack.Peek() as BaseTreeViewItemClass, 0);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Питание:
					{
						var val = new Питание(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Выход12в:
					{
						var val = new Выход12В(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Вход220в:
					{
						var val = new Вход220В(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.ВходАКБ:
					{
						var val = new ВходАКБ(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Ключи:
					{
						var val = new Ключи(rootsstack.Peek() as BaseTreeViewItemClass, 8);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Клапаны:
					{
						var val = new Клапаны(rootsstack.Peek() as BaseTreeViewItemClass, 3);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.ГруппаРеле:
					{
						var val = new ГруппаРеле(rootsstack.Peek() as BaseTreeViewItemClass, 4);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Шлейфы:
					{
						var val = new Шлейфы(rootsstack.Peek() as BaseTreeViewItemClass, 8);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.АдреснаяЛиния:
					{
						var val = new АдреснаяЛиния(rootsstack.Peek() as BaseTreeViewItemClass);
						CheckStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.ГруппаУправления:
					{
						var val = new Constructor.Desk.DeskControlGroup();
						// Desk objects join no tree parent; CheckDeskStack files them into the wp
						// lists instead.
						CheckDeskStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.ЗонаКонтроля:
					{
						var val = new Constructor.Desk.DeskZone();
						CheckDeskStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Идентификатор:
					{
						var val = new Constructor.Desk.DeskID();
						CheckDeskStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Направление:
					{
						var val = new Constructor.Desk.DeskDirection();
						CheckDeskStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.Раздел:
					{
						var val = new Constructor.Desk.DeskChapter();
						CheckDeskStack(val, Name, Value);
						val.Load(binSerialize);
						break;
					}
					case SerializeContextType.DeskChapterContext:
					{
						// A link inside a chapter block. The helper on top says which chapter list
						// receives the id, and the DeskChapter must lie directly beneath it. The
						// helper is pushed back afterwards so later links of the same block still
						// find it.
						var valctx = (SerializeContextTypeHelper)rootsstack.Pop();

						switch (valctx.type)
						{

							case SerializeContextType.DeskChapterTechFlorContext:
								{
									(rootsstack.Peek() as DeskChapter).AddTechFlorsElenemt(rootsIDHelper[(int)ParseElement(Value)] as DeskDirection);
									break;
								}
							case SerializeContextType.DeskChapterFlorContext:
								{
									(rootsstack.Peek() as DeskChapter).AddFlorsElenemt(rootsIDHelper[(int)ParseElement(Value)] as DeskDirection);
									break;
								}
							case SerializeContextType.DeskChapterDirectionContext:
								{
									(rootsstack.Peek() as DeskChapter).AddDirectionsElenemt(rootsIDHelper[(int)ParseElement(Value)] as DeskDirection);
									break;
								}
						}

						// For any other helper type nothing is added, but the helper is still
						// restored.
						rootsstack.Push(valctx);
						break;
					}

					case SerializeContextType.DeskChapterDirectionContext:
					{
						// In binary mode these block headers carry one extra byte after the id. It
						// is read here before CheckDeskStack opens the block with the record type.
						if (binSerialize)
							deskcounter = reader.ReadByte();
						CheckDeskStack(contextType, Name, Value);
						break;
					}
					case SerializeContextType.DeskChapterTechFlorContext:
					{
						if (binSerialize)
							deskcounter = reader.ReadByte();
						CheckDeskStack(contextType, Name, Value);
						break;
					}
					case SerializeContextType.DeskChapterFlorContext:
					{
						if (binSerialize)
							deskcounter = reader.ReadByte();
						CheckDeskStack(contextType, Name, Value);
						break;
					}

					case SerializeContextType.DeskContext:
					{

						// The same pop, add and push pattern as chapter links, for zone members
						// and direction control nodes. The target is cast to BaseDevContextClass.
						var valctx = (SerializeContextTypeHelper)rootsstack.Pop();

						switch (valctx.type)
						{

							case SerializeContextType.DeskZoneContext:
								{
									(rootsstack.Peek() as DeskZone).AddElenemt(rootsIDHelper[(int)ParseElement(Value)] as BaseDevContextClass);
									break;
								}
							case SerializeContextType.DeskDirectionControlNodesContext:
								{
									(rootsstack.Peek() as DeskDirection).AddControlNodeElenemt(rootsIDHelper[(int)ParseElement(Value)] as BaseDevContextClass);
									break;
								}
						}

						rootsstack.Push(valctx);
						break;
					}

					case SerializeContextType.DeskZoneContext:
					{
						if (binSerialize)
							deskcounter = reader.ReadByte();
						CheckDeskStack(contextType, Name, Value);
						break;
					}
					case SerializeContextType.DeskControlContext:
					{
						if (binSerialize)
							deskcounter = reader.ReadByte();
						CheckDeskStack(contextType, Name, Value);
						break;
					}
					case SerializeContextType.DeskControlZoneContext:
					case SerializeContextType.DeskControlDirectionContext:
					case SerializeContextType.DeskControlChapterContext:
						{
							// The explicit cast requires a SerializeContextTypeHelper on top. The
							// referenced object is passed to the control group without a type
							// cast, so any registered item is accepted.
							var valctx = (SerializeContextTypeHelper)rootsstack.Pop();
							(rootsstack.Peek() as DeskControlGroup).AddDependenciesElement(rootsIDHelper[(int)ParseElement(Value)]);
							rootsstack.Push(valctx);
							break;
						}
					case SerializeContextType.DeskDirectionContext:
						{
							// Unlike the helper cases, the top is popped without a cast, so any
							// stack item may sit above the DeskDirection.
							var val = rootsstack.Pop();
							(rootsstack.Peek() as DeskDirection).AddDependenciesElenemt(rootsIDHelper[(int)ParseElement(Value)] as DeskZone);
							rootsstack.Push(val);
							break;
						}

					case SerializeContextType.DeskDirectionControlNodesContext:
					{
						if (binSerialize)
							deskcounter = reader.ReadByte();
						CheckDeskStack(contextType, Name, Value);
						break;
					}
					case SerializeContextType.DeskDirectionDependenciesContext:
					{
						if (binSerialize)
							deskcounter = reader.ReadByte();
						CheckDeskStack(contextType, Name, Value);
						break;
					}
					case SerializeContextType.DeskIDCtrlGrContext:
					{
						// As with direction links, any item may sit above the DeskID. The
						// referenced item is passed as null if it is not a DeskControlGroup.
						var val = rootsstack.Pop();
						(rootsstack.Peek() as DeskID).AddDependenciesElement(rootsIDHelper[(int)ParseElement(Value)] as DeskControlGroup);
						rootsstack.Push(val);
						break;
					}
					case SerializeContextType.DeskIDContext:
					{
						if (binSerialize)
							deskcounter = reader.ReadByte();
						CheckDeskStack(contextType, Name, Value);
						break;
					}

					#endregion

				}
			} while (!IsRootEnds(contextType));

			return contextType;
		}
		/// <summary>
		/// Closing the reader already closes stream, since it was created with leaveOpen false.
		/// Both fields are nulled, so a second call does nothing.
		/// </summary>
		public static void CloseFile()
		{
			if (reader!=null)
				reader.Close();
			reader = null;
			if (stream!=null)
				stream.Close();
			stream = null;
		}

		/// <summary>
		/// Shared by every Read helper and by ParseNextObject; set by OpenFile and Deserialize.
		/// </summary>
		public static BinaryReader reader = null;
		public static Stream stream = null;
		/// <summary>
		/// Every stacked object in read order. An object's index is its id in the data, and link
		/// records resolve ids through this list.
		/// </summary>
		static List<object> rootsIDHelper = new List<object>();
		/// <summary>
		/// Non-generic stack of open nodes: tree items, desk objects and context helpers. Its top
		/// is the parent for new items and the target of link records.
		/// </summary>
		static Stack rootsstack = new Stack();
		/// <summary>
		/// Returns the first matching position, or -1 when the object was never registered.
		/// </summary>
		public static int ElementAt(object obj)
		{
			return rootsIDHelper.IndexOf(obj);
		}
		public static object ElementByNum(int pos)
		{
			if (pos < 0)
				return null;
			return rootsIDHelper[pos];
		}
		
		/// <summary>
		/// Desk objects of each type in read order, filled by CheckDeskStack and cleared at the
		/// start of every Deserialize.
		/// </summary>
		public static List<Object> wpZones = new List<Object>();
		public static List<Object> wpDirections = new List<Object>();
		public static List<Object> wpChapters = new List<Object>();
		public static List<Object> wpControlGroups = new List<Object>();
		public static List<Object> wpIDs = new List<Object>();

		/// <summary>
		/// Reads one text-mode line byte by byte up to '\n' or the end of the stream, dropping
		/// every '\r'. It returns "" at end of stream.
		/// </summary>
		private static string ReadLine()
		{
			// The buffer doubles whenever a line fills it, so a line of any length is read whole
			// and the terminator write below stays inside the buffer.
			Byte[] buffer = new Byte[512];
			int i = 0;
			int len = 0;
			for (; ; i++)
			{
				if (len == buffer.Length - 1)
					Array.Resize(ref buffer, buffer.Length * 2);
				if (reader.BaseStream.Position >= reader.BaseStream.Length)
				{
					break;
				}

				Byte charecter = reader.ReadByte();
				if (charecter == (byte)'\n')
				{
					// Only a newline advances LineNum, so a last line without one is read but not
					// counted.
					LineNum++;
					break;

				}
				if (charecter == '\r')
				{
					continue;
				}
				else
					buffer[len++] = charecter;

			}
			buffer[len] = (byte)'\0';
			// windows-1251 is a single-byte code page, so len bytes become exactly len characters.
			// The whole buffer is converted and Remove(len) drops the terminator and unused tail:
			// a 3-byte line in a 512-byte buffer keeps 3 characters.
			var utf8Bytes = Encoding.Convert(Encoding.GetEncoding("windows-1251"), Encoding.UTF8, buffer);
			return Encoding.UTF8.GetString(utf8Bytes).Remove(len);
		}

		/// <summary>
		/// Finds a header name by display name and casts the list position straight to the enum.
		/// This holds only while the list runs in enum value order from 0. An unknown name gives
		/// Неизвестно, which matches no case in ParseFile and creates nothing.
		/// </summary>
		static SerializeContextType GetSerializeContentType(string name)
		{
			List<ValueDescription> valueDescriptions = EnumHelper.GetAllValuesAndDescriptions(typeof(SerializeContextType)).ToList();
			for (int i = 0; i < valueDescriptions.Count; i++)
			{
				if (valueDescriptions[i].DisplayName.Equals(name))
					return (SerializeContextType)i;
			}

			return SerializeContextType.Неизвестно;
		}
		/// <summary>
		/// Reads one record, reports its type and fills Name and Value from it.
		/// </summary>
		public static SerializeContextType ParseNextObject(out String Name, out String Value)
		{
			String str;
			Boolean quote = false;
			// quote and quotCount live outside the line loop, so their state carries across every
			// line read in one call; more than two quotes in total throws.
			int quotCount = 0;
			if (binSerialize)
			{
				// A binary record is one type byte, then, except for КонецУзла, a little-endian
				// Int16 id turned into decimal text so ParseElement treats both modes alike. Bytes
				// 01 00 give Value "1", and FF FF give "-1".
				LineNum = (int)reader.BaseStream.Position;
				if (reader.BaseStream.Position >= reader.BaseStream.Length)
				{
					Name = "";
					Value = "";
					return SerializeContextType.КонецФайла;
				}

				var res = (SerializeContextType)reader.ReadByte();
				LineNum = (int)reader.BaseStream.Position;
				Name = FieldNameHelper.GetEnumName(res);
				if (res != SerializeContextType.КонецУзла)
				{
					Value = reader.ReadInt16().ToString();
					LineNum = (int)reader.BaseStream.Position;
				}
				else
					Value = "";
				return res;
			}
			
			// Lines are read until one holds '=' or is a closing line "[\Name]". Blank,
			// comment-only and other lines are passed over.
			do
			{
				str = ReadLine();
				

				var i = 0;
				while (i < str.Length)
				{
					if (str[i] == '\"')
					{
						quotCount++;
						quote = !quote;
					}
					if (quotCount > 2)
					{
						throw new Exception("Неверный формат файла или файл испорчен!");
					}

					if (!quote)
					{
						// Outside quotes, '#' ends the line and whitespace is removed: Имя = "a b"
						// # note becomes Имя="a b".
						if (str[i] == '#')
						{
							str = str.Remove(i);
							break;
						}
						if (str[i] == ' ' || str[i] == '\n' || str[i] == '\r' || str[i] == '\t')
						{
							str = str.Remove(i, 1);
							// No i++ here, because the removal shifts the next character into
							// position i.
							continue;
						}
					}
					i++;
				}
				
				var delim = str.IndexOf('=');
				if (delim >= 0)
				{
					Name = str.Remove(delim);

					Value = str.Remove(0, delim + 1);
					// A bracketed name is a block header whose value is its id: "[ППК]=3" gives
					// Name ППК and Value "3". Name[delim - 1] is the name's last character because
					// the name is exactly delim characters long.
					if (Name.Length>2 && Name[0] == '[' && Name[delim - 1] == ']')
					{
						Name=Name.Replace("[", "");
						Name=Name.Replace("]", "");
						return GetSerializeContentType(Name);
					}

					// Only plain values get the two-character sequences \r and \n turned back into
					// line breaks.
					Value = Value.Replace("\\r", "\r");
					Value = Value.Replace("\\n", "\n");
					return SerializeContextType.Значение;
				}
				Name = "";
				Value = "";
				// Reaching the end of the stream on a line with no '=' returns КонецФайла with
				// empty Name and Value.
				if (reader.BaseStream.Position >= reader.BaseStream.Length)
				{

					return SerializeContextType.КонецФайла;
				}
                Name = str;
				
			}
			while (Name.Length <= 3 || Name[0] != '[' || Name[1] != '\\' || Name[Name.Length - 1] != ']');
			
			
			// Example: "[\ППК]" leaves Name ППК and an empty Value. ParseFile compares this name
			// with the popped helper's type.
			Name = Name.Replace("[\\", "");
			Name = Name.Replace("]", "");
			return SerializeContextType.КонецУзла;
		}
	}

}

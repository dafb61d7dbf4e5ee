/*
 * Writes a configuration tree either as a binary blob into a memory stream, when OpenFile gets no
 * file name, or as indented text lines into a file. A save opens with OpenFile. Each object's data
 * then goes between an OpenRootObject and a CloseRootObject, written with PutElement calls, and
 * nested objects open inside their parent's pair. GetSerialisationData returns the binary result,
 * and CloseFile releases the streams. All methods share static state: the writer and stream, the
 * mode flag, a list whose index gives each root's ID, and a stack of open roots. The Check methods
 * report missing links, empty desk items and duplicate addresses, but only in binary mode. Any
 * counted error makes GetSerialisationData return an empty array.
 */
using Constructor.USB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.UI
{
    public static class SaveCfg
    {
        public delegate void SaveMethod();
        
        /// <summary>
        /// OpenFile creates the writer over the stream, and CloseFile closes and clears both.
        /// </summary>
        private static BinaryWriter writer = null;
        private static Stream stream = null;

        /// <summary>
        /// Each opened root is appended here, and its list position is the ID written in its header
        /// and returned by ElementAt. The list is cleared per save, so IDs restart at 0.
        /// </summary>
        private static List<Object> rootsIDHelper = new List<Object> ();
        /// <summary>
        /// Holds one entry per open root. In text mode the entry is the root's name, used for
        /// indenting and for the closing line. In binary mode it is a BitField64 collecting packed
        /// fields, or null once those fields were written or when the root has no packed fields.
        /// </summary>
        private static Stack rootsstack = new Stack();
        private static bool binSerialize = false;

        /// <summary>
        /// OpenFile resets both counters. A nonzero error count makes GetSerialisationData return
        /// an empty array. Warnings never block output.
        /// </summary>
        static public int err_counts = 0;
        static public int warn_counts = 0;

        public static bool IsBinarySerialize()
        {
            return binSerialize;
        }

        /// <summary>
        /// Must be called before any other write, because the writer and stream it creates are used
        /// without null checks elsewhere. A null name selects binary mode into memory, and a name
        /// selects text mode into that file.
        /// </summary>
        public static void OpenFile(string FileName = null)
        {
            err_counts = 0;
            warn_counts = 0;
            
            if (FileName == null)
            {
                binSerialize = true;
                stream = new MemoryStream();
            }
            else
            {
                binSerialize = false;
                // OpenOrCreate keeps any existing content, so the SetLength(0) below is what
                // truncates an old file before writing.
                stream = File.Open(FileName, FileMode.OpenOrCreate);
            }
            
            // The ASCII encoding affects only char and string writes done by the writer itself,
            // such as Write(char[]). WriteLine and the string PutElement convert to bytes
            // themselves.
            writer = new BinaryWriter(stream, Encoding.ASCII);
            stream.SetLength(0);
            // Clearing both collections means a new save never inherits IDs or open roots from an
            // earlier, unfinished one.
            rootsIDHelper.Clear();
            rootsstack.Clear();
        }
        public static byte[] GetSerialisationData()
        {
            byte[] binSetRaw = new byte[0];
            // Returns the empty array in text mode, before OpenFile, after CloseFile, or when any
            // error was counted during this save.
            if ((writer != null) && (stream != null) && (binSerialize == true) && (err_counts == 0))
            {
                writer.Flush();
                stream.Flush();
                BinaryReader br = new BinaryReader(stream, Encoding.ASCII);
                // Seeking to 0 makes ReadBytes return every byte written so far. Afterwards the
                // position sits at the end again. The length is cast to int, so the data must stay
                // below 2 GB.
                stream.Seek(0, SeekOrigin.Begin);
                binSetRaw = br.ReadBytes((int)stream.Length);
            }
            return binSetRaw;
        }
        /// <summary>
        /// Null checks let this be called more than once, or before OpenFile, without throwing.
        /// </summary>
        public static void CloseFile()
        {
            if (writer != null)
            {
                writer.Close();
            }
            writer = null;
            
            if (stream != null)
            {
                stream.Close();
            }
            stream = null;
        }

        public static int ElementAt(Object obj)
        {
            // Returns -1 for an object that was never opened as a root in this save.
            return rootsIDHelper.IndexOf(obj);
        }

        /// <summary>
        /// Indents one tab per open root: with two roots open, the line gets two tabs. Headers are
        /// written before their push and closing lines after their pop, so each pair sits at its
        /// parent's depth.
        /// </summary>
        static private void WriteLine(string line)
        {
            line += "\r\n";
            for (int i =0;i<rootsstack.Count;i++)
            {
                line = "\t" + line;
            }

            byte[] unicodeBytes = Encoding.UTF8.GetBytes(line);
            // Re-encodes to windows-1251, a single-byte code page, so each character becomes one
            // byte in the file.
            byte[] asciiBytes = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("windows-1251"), unicodeBytes);
            writer.Write(asciiBytes);
        }

        /// <summary>
        /// Registers the desk object and writes its header: the parent's pending packed fields
        /// first, then the context type byte and the 16-bit ID. It then pushes a fresh BitField64
        /// to collect this object's bool, enum and int fields.
        /// </summary>
        public static void OpenRootObject(Constructor.Desk.BaseDeskClass bdc)
        {
            rootsIDHelper.Add(bdc);
            // IndexOf returns the first match. If the same object was opened earlier in this save,
            // it keeps that earlier ID rather than the new last slot.
            int index = rootsIDHelper.IndexOf(bdc);

            if (binSerialize == true)
            {
                SaveParentRoot();
                writer.Write((byte)bdc.ContextType);
                // The ID is cast to 16 bits, so it round-trips only while fewer than 65536 roots
                // are registered.
                writer.Write((ushort)index);
                
                rootsstack.Push(new BitField64());
            }
            else
            {
                string rootName = FieldNameHelper.GetEnumName(bdc.ContextType);
                // For ID 26 the header reads "[Name] = 0x1A", with Name from the context type.
                WriteLine(string.Format("[{0}] = 0x{1}", rootName, index.ToString("X")));
                rootsstack.Push(rootName);
            }
        }

        /// <summary>
        /// Writes a header like a root's, but with the caller's number and no registration. Nothing
        /// is pushed, so this must not be paired with CloseRootObject; otherwise that call would
        /// pop the enclosing root.
        /// </summary>
        static public void CreateContextObject(Constructor.Desk.BaseDeskClass bdc, int contextnum)
        {
            if (binSerialize == true)
            {
                // Flushing here turns the parent's stack entry to null. Any of the parent's bool,
                // enum or int fields put after this point are dropped, so they must all be put
                // before the first child record.
                SaveParentRoot();
                writer.Write((byte)bdc.ContextType);
                writer.Write((ushort)contextnum);
            }
            else
            {
                string rootName = FieldNameHelper.GetEnumName(bdc.ContextType);
                WriteLine(string.Format("[{0}] = 0x{1}", rootName, contextnum.ToString("X")));
            }
        }

        public static void OpenRootObject(SerializeContextType sct, byte counts)
        {
            // The helper gets the current count, which is the index it takes on the Add below. For
            // a list of 5 roots, the ID is 5.
            SerializeContextTypeHelper contextHelper = new SerializeContextTypeHelper(sct, rootsIDHelper.Count);
            rootsIDHelper.Add(contextHelper);

            if (binSerialize == true)
            {
                SaveParentRoot();

                writer.Write((byte)sct);
                writer.Write((ushort)rootsIDHelper.IndexOf(contextHelper));
                // Unlike the other headers, this one carries an extra count byte after the ID.
                writer.Write(counts);

                // Null means this root has no packed field area. Bool, enum and int puts inside it
                // are dropped in binary mode, and CloseRootObject writes no field block for it.
                rootsstack.Push(null);
            }
            else
            {
                string rootName = FieldNameHelper.GetEnumName(sct);
                WriteLine(string.Format("[{0}] = 0x{1}", rootName, rootsIDHelper.IndexOf(contextHelper).ToString("X")));
                rootsstack.Push(rootName);
            }
        }
        /// <summary>
        /// Writes the open parent's packed fields once: a byte from its Count, then the Bitfield
        /// value unless it is empty. Replacing the entry with null stops a second write, whether
        /// from a later child or from CloseRootObject.
        /// </summary>
        static void SaveParentRoot()
        {
            if (rootsstack.Count > 0)
            {
                BitField64 parentBitField = rootsstack.Peek() as BitField64;
                if (parentBitField != null)
                {
                    writer.Write((byte)parentBitField.Count);
                    if (parentBitField.IsEmpty == false)
                    {
                        writer.Write(parentBitField.Bitfield);
                    }
                    rootsstack.Pop();
                    rootsstack.Push(null);
                }
            }
        }
        /// <summary>
        /// Works the same as the desk overload, for tree items, including the 16-bit ID limit and
        /// the flush of the parent's fields.
        /// </summary>
        public static void OpenRootObject(Constructor.TreeItems.BaseTreeViewItemClass btvic)
        {
            rootsIDHelper.Add(btvic);

            if (binSerialize == true)
            {
                SaveParentRoot();

                writer.Write((byte)btvic.ContextType);
                writer.Write((ushort)rootsIDHelper.IndexOf(btvic));
                
                rootsstack.Push(new BitField64());
            }
            else
            {
                string rootName = FieldNameHelper.GetEnumName(btvic.ContextType);
                WriteLine(string.Format("[{0}] = 0x{1}", rootName, rootsIDHelper.IndexOf(btvic).ToString("X")));
                rootsstack.Push(rootName);
            }
        }
        public static void CloseRootObject()
        {
            if (binSerialize == true)
            {
                // Fields still pending means no child record was written, so they are written now,
                // before the КонецУзла byte that ends the record.
                if (rootsstack.Peek() != null)
                {
                    SaveParentRoot();
                }
                // Pop and Peek throw on an empty stack, so every CloseRootObject needs an earlier
                // OpenRootObject that pushed an entry.
                rootsstack.Pop();
                // Every binary record ends with this marker byte, whether or not it had packed
                // fields or children.
                writer.Write((byte)SerializeContextType.КонецУзла);
            }
            else
            {
                // In text mode every entry pushed is a name string, so the cast holds while opens
                // and closes stay balanced.
                String rootName = (String)rootsstack.Pop();
                WriteLine(string.Format("[\\{0}]", rootName));
            }
        }

        /// <summary>
        /// A null string becomes empty. In binary mode it is sized to iLen before conversion to
        /// windows-1251, so the field has a fixed width. Text mode escapes CR and LF so the value
        /// stays on one line, and a quote as \q so the line keeps only the outer pair.
        /// </summary>
        public static void PutElement(string name, string obj, int iLen)
        {
            //obj строка
            if (binSerialize == true)
            {
                if (obj == null)
                    obj = "";
                obj = FileHelper.Resize(obj, iLen);

                byte[] unicodeBytes = Encoding.UTF8.GetBytes(obj);
                byte[] asciiBytes = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("windows-1251"), unicodeBytes);
                // No length prefix is written, unlike BinaryWriter.Write(string). Windows-1251
                // gives one byte per character, so a string resized to iLen characters yields iLen
                // bytes.
                writer.Write(asciiBytes);
            }
            else
            {
                obj= (obj ?? "").Replace("\r", "\\r");
                obj= obj.Replace("\n", "\\n");
                // Example: the value a"b is written as name = "a\qb".
                obj= obj.Replace("\"", "\\q");
                WriteLine(string.Format("{0} = \"{1}\"", name, obj));
            }

        }
        /// <summary>
        /// In binary mode the writer's ASCII encoding stores one byte per char, with no length
        /// prefix. In text mode the chars are joined without the escaping the string overload does.
        /// </summary>
        public static void PutElement(string name, char[] obj)
        {
            //объект массива
            if (binSerialize == true)
            {
                writer.Write(obj);
            }
            else
            {
                WriteLine(string.Format("{0} = \"{1}\"", name,string.Concat(obj)));
            }

        }
        public static void PutTMKeyElement(string name, char[] obj)
        {
            //объект массива
            if (binSerialize == true)
            {
                // Binary mode stores the key as converted by TMKeyToByteArray, not as raw chars.
                // Text mode writes the characters as they are.
                writer.Write(USBCommands.TMKeyToByteArray(obj));
            }
            else
            {
                WriteLine(string.Format("{0} = \"{1}\"", name, string.Concat(obj)));
            }

        }
        /// <summary>
        /// In binary mode the value goes into the open root's BitField64 and reaches the stream
        /// only when SaveParentRoot runs. If the top entry is null, the value is dropped.
        /// </summary>
        public static void PutElement(string name, bool obj)
        {
            if (binSerialize == true)
            {
                BitField64 parentBitField = rootsstack.Peek() as BitField64;
                if (parentBitField != null)
                {
                    parentBitField.Pack(obj);
                }
            }
            else
            {
                WriteLine(string.Format("{0} = \"{1}\"", name, obj));
            }
        }
        public static void PutElement(string name, Enum obj)
        {
            //обычное перечисление
            if (binSerialize == true)
            {
                BitField64 parentBitField = rootsstack.Peek() as BitField64;
                if (parentBitField != null)
                {
                    parentBitField.Pack(obj);
                }
                
            }
            else
            {
                // The enum is written as its integer in hex plus its localized name after '#'. For
                // value 10 the line reads name = 0xA # localized name. ChangeType to int throws
                // for values outside the int range.
                WriteLine(string.Format("{0} = 0x{1} # {2}", name, ((int)Convert.ChangeType(obj, typeof(int))).ToString("X"), FieldNameHelper.GetLocalizedName(obj)));
            }
        }
        public static void PutElement(string name, byte obj)
        {
            if (binSerialize == true)
            {
                // Unlike the packed fields, bytes and ushorts go straight into the stream. While
                // the root's BitField64 is still pending, they land before its field block.
                writer.Write(obj);
            }
            else
            {
                WriteLine(string.Format("{0} = 0x{1}", name, obj.ToString("X")));
            }
        }
        public static void PutElement(string name, ushort obj)
        {
            if (binSerialize == true)
            {
                // BinaryWriter stores the ushort as two bytes, low byte first.
                writer.Write(obj);
            }
            else
            {
                WriteLine(string.Format("{0} = 0x{1}", name, obj.ToString("X")));
            }
        }
        /// <summary>
        /// Binary mode packs the value into the given number of bits of the open root's BitField64.
        /// Text mode ignores size and writes the full hex value.
        /// </summary>
        public static void PutElement(string name, int obj, int size)
        {
            if (binSerialize == true)
            {
                BitField64 parentBitField = rootsstack.Peek() as BitField64;
                if (parentBitField != null)
                {
                    parentBitField.Pack(obj, size);
                }
            }
            else
            {
                WriteLine(string.Format("{0} = 0x{1}", name, obj.ToString("X")));
            }
        }
        public static void PutElement(string name, DateTime obj)
        {
            if (binSerialize == true)
            {
                // Binary mode stores the 8-byte tick count. Text mode keeps only two-digit year
                // through minutes, so seconds are lost there.
                writer.Write(BitConverter.GetBytes(obj.Ticks));
            }
            else
            {
                WriteLine(string.Format("{0} = \"{1}\"", name, obj.ToString("yy.MM.dd HH:mm")));
            }
        }
        
        #region новые методы сейва уст-ва
        public static void SaveRecursive(TreeItems.BaseTreeViewItemClass treeItem)
        {
           // The item's own Serialize method does the work, presumably through the Open, Put and
           // Close calls above.
           treeItem.Serialize();
        }



        /// <summary>
        /// Text mode skips all link checks and returns true. In binary mode, an item with no
        /// ParentAccessor is reported as a warning, or as an error that blocks the binary output
        /// when iserror is true, and the method returns false.
        /// </summary>
        public static bool CheckBaseDevAccessor(TreeItems.BaseDevContextClass context, bool iserror = false)
        {
            if (binSerialize == false)
                return true;
            
            if (context.ParentAccessor == null)
            {
                String invalidMess = (String)Application.Current.Resources["m_имяПредупреждение"];
                if (iserror == true)
                {
                    invalidMess = (String)Application.Current.Resources["m_имяОшибка"];
                    err_counts++;
                }
                else
                    warn_counts++;

                UIHelpers.AddInfoText(invalidMess + ("нет логических связей содержащих объект: \"" + context.ItemText) + "\"");
                return false;
            }
            return true;
        }

        /// <summary>
        /// A zone with no children is an error and returns false. A single child under double
        /// triggering (ДвойнаяСработка) is only a warning, and the result stays true.
        /// </summary>
        public static bool CheckDeskAccessor(Constructor.Desk.DeskZone context)
        {
            bool result = true;
            if (binSerialize == false)
                return true;
            if (context.spContent.Children.Count > 0)
            {
                if ((context.spContent.Children.Count <= 1) && context.зона.ДвойнаяСработка)
                {
                    ReportWarningStatus(string.Format("в зоне \"{0}\" с тактикой \"1+1\" мало датчиков", context.зона.DisplayName));
                }
            }
            else
            {
                ReportErrorStatus(string.Format("зона \"{0}\" не содержит узлов", context.зона.DisplayName));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Both helpers prefix the message with a localized resource string and bump their counter
        /// before reporting. ReportErrorStatus is the one that blocks GetSerialisationData.
        /// </summary>
        static private void ReportWarningStatus(string status)
        {
            String invalidMess = (String)Application.Current.Resources["m_имяПредупреждение"];
            warn_counts++;
            UIHelpers.ReportStatus(invalidMess + status, -1, -1);
        }

        static private void ReportErrorStatus(string status)
        {
            String invalidMess = (String)Application.Current.Resources["m_имяОшибка"];
            err_counts++;
            UIHelpers.ReportStatus(invalidMess + status, -1, -1);
        }

        public static bool CheckDeskAccessor(Constructor.Desk.DeskChapter context)
        {
            bool result = true;
            if (binSerialize == false)
                return true;

            // An empty chapter gets a warning and false, and the smoke-removal checks below are
            // skipped.
            if (context.CanMaximized() == false)
            {
                ReportWarningStatus(string.Format("раздел \"{0}\" пустой", context.раздел.DisplayName));
                result = false;
            }
            else
            {
                // In a smoke-removal chapter, both counts at zero give two warnings: the combined
                // one and the technical-floor one. Floors present with no technical floors give
                // only the latter. The reverse gives only the floor warning.
                if (context.раздел.Тип == DeskItems.ПеречислениеТипРаздела.РазделДымоудаления)
                {
                    if ((context.раздел.FlorItemsCount == 0) && (context.раздел.TechFlorItemsCount == 0))
                    {
                        ReportWarningStatus(string.Format("раздел \"{0}\" не содержит направлений дымоудаления", context.раздел.DisplayName));
                        result = false;
                    }
                    else if (context.раздел.FlorItemsCount == 0)
                    {
                        ReportWarningStatus(string.Format("раздел \"{0}\" не содержит этажных направлений", context.раздел.DisplayName));
                        result = false;
                    }

                    if (context.раздел.TechFlorItemsCount == 0)
                    {
                        ReportWarningStatus(string.Format("раздел \"{0}\" не содержит тех.этажных направлений", context.раздел.DisplayName));
                        result = false;
                    }
                }

            }

            return result;
        }
    
        public static bool CheckDeskAccessor(Constructor.Desk.DeskDirection context)
        {
            bool result = true;
            if (binSerialize == false)
                return true;

            // Emptiness is only a warning, but the direction check still runs on an empty
            // direction.
            if (context.CanMaximized() == false)
            {
                ReportWarningStatus(string.Format("пустое направление \"{0}\"", context.направление.DisplayName));
                result = false;
            }
            if (context.направление.Тип == DeskItems.ПеречислениеТипыНаправлений.Дымоудаление)
            {
                // A smoke-removal direction that no chapter contains is an error, so it blocks the
                // binary output.
                if ((context.направление.ParentAccessorsList == null) || (context.направление.ParentAccessorsList.Count == 0))
                {
                    ReportErrorStatus(string.Format("направление дымоудаления \"{0}\" не содержиться ни в одном из разделов", context.направление.DisplayName));
                    result = false;
                }
            }

            return result;
        }
        public static bool CheckDeskAccessor(Constructor.Desk.DeskControlGroup context)
        {
            bool result = true;
            if (binSerialize == false)
                return true;
            
            if (context.CanMaximized() == false)
            {
                ReportWarningStatus(string.Format("пустая группа \"{0}\"", context.группаУправления.DisplayName));
                result =  false;
            }
            if (context.группаУправления.Тип == DeskItems.ПеречислениеТипыГруппУправления.Направления)
            {
                // A direction-type group with none of the four control flags set is an error,
                // counted directly rather than through ReportErrorStatus.
                if ((context.группаУправления.СнятьПоставить == false) &&
                    (context.группаУправления.АвтоматикаОтклВкл == false) &&
                    (context.группаУправления.ПускОстанов == false) &&
                    (context.группаУправления.Сбросить == false))
                {
                    string invalidMess = (String)Application.Current.Resources["m_имяОшибка"];
                    err_counts++;
                    UIHelpers.ReportStatus(string.Format(invalidMess + "ни одно из свойств управления не выбрано в группе \"{0}\"", context.группаУправления.DisplayName), -1, -1);
                    result = false;
                }


            }

            return result;
        }

        public static bool CheckDeskAccessor(Constructor.Desk.DeskID context)
        {
            bool result = true;
            if (binSerialize == false)
                return true;
            if (context.идентификатор.Тип == DeskItems.ПеречислениеТипИдентификатора.Управление)
            {
                // A control identifier's TM key must be exactly 16 chars with no '\0'. Failing
                // that is an error and returns at once, skipping the emptiness warning. Other
                // identifier types always pass.
                if (context.идентификатор.КлючТМ == null || context.идентификатор.КлючТМ.Length != 16 || context.идентификатор.КлючТМ.Contains('\0'))
                {
                    ReportErrorStatus(string.Format("ключ ТМ идентификатора \"{0}\" пустой или его длина не равна 16", context.идентификатор.DisplayName));
                    return false;
                }
                if (context.CanMaximized() == false)
                {
                    ReportWarningStatus(string.Format("идентификатор \"{0}\" пустой", context.идентификатор.DisplayName));
                    result = false;
                }
            }

            return result;
        }
        /// <summary>
        /// The collection overloads check each item of the matching type that is not switched off
        /// (Отключен). A missing link is only a warning here.
        /// </summary>
        public static void CheckDeviceContext(TreeItems.Шлейфы shs)
        {
            for (int i = 0; i < shs.Items.Count; i++)
            {
                TreeItems.Шлейф sh = shs.Items[i] as TreeItems.Шлейф;
                if (sh != null && sh.Тип != TreeItems.ПеречислениеТипШлейфа.Отключен)
                {
                    CheckBaseDevAccessor(sh, false);
                }
            }
        }
        public static void CheckDeviceContext(TreeItems.ГруппаРеле grl)
        {
            for (int i = 0; i < grl.Items.Count; i++)
            {
                TreeItems.Реле rele = grl.Items[i] as TreeItems.Реле;
                if (rele != null && rele.Тип != TreeItems.ПеречислениеТипРеле.Отключен)
                {
                    CheckBaseDevAccessor(rele, false);
                }
            }
        }

        public static void CheckDeviceContext(TreeItems.Ключи keys)
        {
            for (int i = 0; i < keys.Items.Count; i++)
            {
                TreeItems.Ключ key = keys.Items[i] as TreeItems.Ключ;
                if (key != null && key.Тип != TreeItems.ПеречислениеТипКлюча.Отключен)
                {
                    CheckBaseDevAccessor(key, false);
                }
            }
        }
        public static void CheckDeviceContext(TreeItems.Клапаны valves)
        {
            for (int i = 0; i < valves.Items.Count; i++)
            {
                TreeItems.Клапан valve = valves.Items[i] as TreeItems.Клапан;
                if (valve != null && valve.Тип != TreeItems.ПеречислениеТипКлапана.Отключен)
                {
                    CheckBaseDevAccessor(valve, false);
                }
            }
        }
        public static void CheckDeviceContext(TreeItems.Вход220В v220)
        {
            if (v220.Тип != TreeItems.ПеречислениеТипВход220В.Отключен)
            {
                CheckBaseDevAccessor(v220);
            }
        }
        public static void CheckDeviceContext(TreeItems.ВходАКБ vBat)
        {
            if (vBat.Тип != TreeItems.ПеречислениеТипВходАКБ.Отключен)
            {
                CheckBaseDevAccessor(vBat);
            }
        }

        public static void CheckDeviceContext(TreeItems.Выход12В v12)
        {
            if (v12.Тип != TreeItems.ПеречислениеТипВыход12В.Отключен)
            {
                CheckBaseDevAccessor(v12);
            }
        }

        public static void CheckDeviceContext(TreeItems.Тампер tamper)
        {
            if (tamper.Тип != TreeItems.ПеречислениеТипТампера.Отключен)
            {
                CheckBaseDevAccessor(tamper);
            }
        }
        public static void CheckDeviceContext(TreeItems.Питание pow)
        {
            if (pow.Тип != TreeItems.ПеречислениеТипПитание.Отключен)
            {
                CheckBaseDevAccessor(pow);
            }
        }
        public static void CheckDeviceContext(TreeItems.ВТС vts)
        {
            if (vts.Тип != TreeItems.ПеречислениеТипВТС.Отключен)
            {
                CheckBaseDevAccessor(vts);
            }
        }

        /// <summary>
        /// If the line has devices, the line itself must be linked, and a missing link counts as an
        /// error. Devices of type "Отключен" are skipped.
        /// </summary>
        public static void CheckDeviceContext(TreeItems.АдреснаяЛиния al)
        {
            if (al.Items.Count > 0)
            {
                // An unlinked line counts as an error, unlike its devices, whose missing links are
                // warnings.
                CheckBaseDevAccessor(al, true);
                for (int i = 0; i < al.Items.Count; i++)
                {
                    TreeItems.АдресныйИзвещатель извещатель = al.Items[i] as TreeItems.АдресныйИзвещатель;
                    if (извещатель !=  null && извещатель.Тип != TreeItems.ПеречислениеТипАИ.Отключен)
                    {
                        CheckBaseDevAccessor(извещатель, false);
                    }
                }
            }
        }
        public static void CheckDeviceContext(TreeItems.ПусковаяЦепь sts)
        {
            if (sts.Тип != TreeItems.ПеречислениеТипПЦ.Отключена)
            {
                CheckBaseDevAccessor(sts);
            }
        }

        /// <summary>
        /// Returns false and counts an error when the two devices share an address. Text mode
        /// always returns true.
        /// </summary>
        static public bool CheckBaseDevAccessor(TreeItems.BaseDevClass bdctag, TreeItems.BaseDevClass bdc)
            {
            if (binSerialize == false)
                return true;

            if (bdctag.DeviceAddress == bdc.DeviceAddress)
            {
                    ReportErrorStatus("дублирование в адресах объектов: \"" + bdc.ItemText + "\" -> \"" + bdctag.ItemText + "\"");
                return false;
            }
            return true;
        }

        public static bool CheckValveDeviceContext(TreeItems.Клапаны valves)
        {
            if (binSerialize == false)
                return true;
            bool result = true;

            // The set spans every valve in the collection. A physical resource assigned in two
            // valves, or twice in one valve, is reported at its second use.
            HashSet<TreeItems.BaseDevContextClass> hashSet = new HashSet<TreeItems.BaseDevContextClass>();
            
            for (int i = 0; i < valves.Items.Count; i++)
            {
                TreeItems.Клапан valve = valves.Items[i] as TreeItems.Клапан;
                if (valve != null && valve.Тип != TreeItems.ПеречислениеТипКлапана.Отключен)
                {
                    List<TreeItems.BaseValveContextClass> devices = new List<TreeItems.BaseValveContextClass>();
                    // Heating and ventilation valves need only their single relay. Other types
                    // need the open relay and both limit inputs, and the close relay only for
                    // reversible tactics or supply and exhaust types.
                    if (valve.Тип == TreeItems.ПеречислениеТипКлапана.ТехНагрев)
                    {
                        devices.Add(valve.КлючРеле22Нагр);
                    }
                    else if (valve.Тип == TreeItems.ПеречислениеТипКлапана.ТехВент)
                    {
                        devices.Add(valve.КлючРеле22Вент);
                    }
                    else
                    {
                        devices.Add(valve.КлючРелеОткр);
                        devices.Add(valve.ШСОткр);
                        devices.Add(valve.ШСЗакр);
                        if ((valve.Тактика == TreeItems.ПеречислениеТактикиКлапана.РеверсивныйСЭД)||
                            (valve.Тип == TreeItems.ПеречислениеТипКлапана.ТехПриточный) ||
                            (valve.Тип == TreeItems.ПеречислениеТипКлапана.ТехВытяжной))
                        {
                            devices.Add(valve.КлючРелеЗакр);
                        }
                    }
                    foreach (TreeItems.BaseValveContextClass bdc in devices)
                    {
                        // A missing link on any required part counts as an error, not a warning.
                        if (CheckBaseDevAccessor(bdc, true) == false)
                        {
                            result = false;
                        }
                        // Parts whose Tag is not a BaseDevContextClass skip the duplicate check.
                        TreeItems.BaseDevContextClass bds = bdc.Tag as TreeItems.BaseDevContextClass;
                        if (bds != null)
                        {
                            if (hashSet.Add(bds) == false)
                            {
                                result = false;
                                string invalidMess = (String)Application.Current.Resources["m_имяОшибка"];
                                err_counts++;
                                UIHelpers.AddInfoText(invalidMess + ": Физический ресурс \"" + bds.ItemText + "\" назначен повторно в клапане \"" + valve.ItemText+ "\"!");
                            }
                        }
                    }
                }
            }
            return result;
        }
        static public void CheckDeviceAdresses(ItemCollection items)
        {
            // Compares each pair of devices once. Three items sharing one address give three
            // errors: 0–1, 0–2 and 1–2.
            for (int i = 0; i < items.Count; i++)
            {
                TreeItems.BaseDevClass bds = items[i] as TreeItems.BaseDevClass;
                if (bds != null)
                {
                    for (int j = i + 1; j < items.Count; j++)
                    {
                        TreeItems.BaseDevClass bds_tag = items[j] as TreeItems.BaseDevClass;
                        if (bds_tag != null)
                        {
                            CheckBaseDevAccessor(bds_tag, bds);

                        }
                    }
                }

            }

        }

        /// <summary>
        /// Only floor valves reach the run-time check. Other types return after the link check. A
        /// zero run time is allowed for the hold tactic (НаУдержание).
        /// </summary>
        public static void CheckDeviceContext(TreeItems.Клапан valve)
        {
            if (valve.Тип != TreeItems.ПеречислениеТипКлапана.Отключен)
            {
                // Apart from the link check, the completeness and run-time tests here have no mode
                // check, so they count in text mode too.
                if (valve.IsEquipped == false)
                {
                    String invalidMess = (String)Application.Current.Resources["m_имяОшибка"];
                    err_counts++;
                    UIHelpers.AddInfoText(invalidMess + ("клапан: \"" + valve.ItemText) + "\" неукомплектован");
                }
            }
            if (valve.Тип != TreeItems.ПеречислениеТипКлапана.Отключен)
            {
                CheckBaseDevAccessor(valve, false);
                // Prefix for the run-time warning below.
                String invalidMess = (String)Application.Current.Resources["m_имяПредупреждение"];
                switch (valve.Тип)
                {
                    case TreeItems.ПеречислениеТипКлапана.Этажный:
                        break;
                    default:
                        return;
                }
                // Example: a floor valve with run time 0 and any tactic other than holding
                // (НаУдержание) gets one warning. A run time of 0 under the holding tactic passes.
                if ((valve.ВремяРаботы == 0) && (valve.Тактика != TreeItems.ПеречислениеТактикиКлапана.НаУдержание))
                {
                    UIHelpers.AddInfoText(invalidMess + ("не задано время работы клапана: \"" + valve.ItemText) + "\"");
                    warn_counts++;
                }
            }
        }
        #endregion
    }
}

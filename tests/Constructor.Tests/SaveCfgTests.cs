using System.IO;
using System.Text;
using Constructor.UI;
using Xunit;

namespace Constructor.Tests
{
    // OpenRootObject is left out: its overloads take WPF types, which Mono cannot load.
    public class SaveCfgTests
    {
        [Fact]
        public void TextSaveWritesNameValueLinesInWindows1251()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, new string('x', 500));

            SaveCfg.OpenFile(path);
            SaveCfg.PutElement("Комментарий", "строка 1\r\n\"строка 2\"", 256);
            SaveCfg.PutElement("Автор", (string)null, 128);
            SaveCfg.PutElement("inum", 10, 4);
            SaveCfg.PutElement("Адрес", (byte)5);
            SaveCfg.PutElement("Флаг", true);
            SaveCfg.CloseFile();

            Assert.Equal("Комментарий = \"строка 1\\r\\n\\qстрока 2\\q\"\r\nАвтор = \"\"\r\ninum = 0xA\r\nАдрес = 0x5\r\nФлаг = \"True\"\r\n",
                File.ReadAllText(path, Encoding.GetEncoding(1251)));
            File.Delete(path);
        }
    }
}

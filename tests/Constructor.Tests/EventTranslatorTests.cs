using Constructor.Model;
using Constructor.UI;
using Xunit;

namespace Constructor.Tests
{
    public class EventTranslatorTests
    {
        [Theory]
        [InlineData((int)EventsLogType.EVT_USB_TSYNC, "Синхронизация времени по USB")]
        [InlineData(0x7FE, "Неизвестное событие")]
        public void EventIdBecomesItsName(int id, string expected)
        {
            Assert.Equal(expected, EventTranslator.GetEventName(id));
        }

        [Theory]
        [InlineData(0, 0x00030291u, "Адресный извещатель 2 в блоке ППК (3)")]
        [InlineData(0, 0x00000090u, "Адресный извещатель")]
        [InlineData(0, 0x00000001u, "ППК")]
        [InlineData(0, 0x0000000Fu, "")]
        [InlineData(1, 0x00002A11u, "Зона контроля: Охранная сигнализация  № 42")]
        [InlineData(1, 0x00002A10u, "")]
        [InlineData(2, 0x00030291u, "")]
        public void ContextWordBecomesText(int reasonType, uint reason, string expected)
        {
            Assert.Equal(expected, EventTranslator.GetEventCntxString(reasonType, reason));
        }
    }
}

/*
 * Maps a model value to a brush looked up by key in the application's resources, for use in WPF
 * bindings. A Направление is coloured by its Тип, and for Оповещения also by its Назначение. Each
 * ПеречислениеТипРаздела value handled has its own key. ПеречислениеТипыГруппУправления and
 * ПеречислениеТипИдентификатора each get one fixed key, whatever their value. Anything else, and
 * any exception, yields the string "LightGray".
 */
using Constructor.DeskItems;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Constructor.UI
{
	[Localizability(LocalizationCategory.NeverLocalize)]
	public class DeskToBrushConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// A null value throws here, before any branch is tried; the empty catch turns that
				// into the "LightGray" result.
				Type valueType = value.GetType();
				if (value is Направление направление)
				{
					switch(направление.Тип)
                    {
						case ПеречислениеТипыНаправлений.Оповещения:
                            {
								// Only Оповещения looks at Назначение. For example, Назначение
								// ОхраннаяCигнализация gives m_AlarmBrush, and any unlisted
								// Назначение gives m_TechBrush.
								switch(направление.Назначение)
                                {
									case ПеречислениеНазначениеНаправления.ПожарнаяCигнализация:
                                        {
											return App.Current.Resources["m_FireBrush"];
										}
									case ПеречислениеНазначениеНаправления.ОхраннаяCигнализация:
                                        {
											return App.Current.Resources["m_AlarmBrush"];
										}
									default:
										{
											return App.Current.Resources["m_TechBrush"];
										}
								}
							}
						case ПеречислениеТипыНаправлений.Пожаротушение:
                            {
								return App.Current.Resources["m_FireBrush"];
							}
						case ПеречислениеТипыНаправлений.Дымоудаление:
                            {
								return App.Current.Resources["m_SectionSmokeRemovalBrush"];
							}
						default:
							{
								return App.Current.Resources["m_TechBrush"];
							}
					}
				}
				else if (typeof(ПеречислениеТипРаздела) == valueType)
				{
					// The branch above compares exact types, so it runs only for a boxed
					// ПеречислениеТипРаздела. A value outside the four cases falls out of this
					// switch and returns "LightGray".
					switch((ПеречислениеТипРаздела)value)
					{
						case ПеречислениеТипРаздела.РазделПС:
                            {
								return App.Current.Resources["m_FireBrush"];
							}
						case ПеречислениеТипРаздела.РазделОС:
                            {
								return App.Current.Resources["m_AlarmBrush"];
							}
						case ПеречислениеТипРаздела.РазделПТ:
                            {
								return App.Current.Resources["m_SectionFireFBrush"];
							}
						case ПеречислениеТипРаздела.РазделДымоудаления:
                            {
								return App.Current.Resources["m_SectionSmokeRemovalBrush"];
							}
					}
				}
				else if (typeof(ПеречислениеТипыГруппУправления) == valueType)
				{
					return App.Current.Resources["m_ControlGroupBrush"];
				}
				else if (typeof(ПеречислениеТипИдентификатора) == valueType)
				{
					return App.Current.Resources["m_IDBrush"];
				}
			}
			catch
			{
			}
			// Returned for null, for unmatched types, for unmatched section values and for caught
			// exceptions. It is a plain string, unlike the resource objects the other paths
			// return.
			return "LightGray";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}

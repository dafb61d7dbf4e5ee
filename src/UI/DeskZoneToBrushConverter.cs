/*
 * Chooses an application resource brush for a value of one of several enum types, through a chain
 * of exact type checks each followed by a switch on the value. The handled types are
 * ПеречислениеТипыЗонКонтроля, ПеречислениеТипРаздела and six TreeItems enums. Most values map to
 * m_AlarmBrush, m_FireBrush or m_TechBrush; ПеречислениеТипРаздела also uses two section keys. The
 * boolean converter parameter affects only the Пожарный case of ПеречислениеТипШлейфа. Whatever is
 * not matched, and any exception, ends in m_TechBrush, so every result is a resource lookup rather
 * than a literal.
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
	public class DeskZoneToBrushConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// On a null value, value.GetType() throws; the catch swallows it and the method
				// falls through to the m_TechBrush default. Each branch compares exact types, so
				// only a boxed value of that precise enum type enters it.
				if (typeof(ПеречислениеТипыЗонКонтроля) == value.GetType())
				{
					switch ((ПеречислениеТипыЗонКонтроля)value)
					{
						case ПеречислениеТипыЗонКонтроля.Охранная:
						{
							return App.Current.Resources["m_AlarmBrush"];
						}
                        case ПеречислениеТипыЗонКонтроля.Пожарная:
                        {
							return App.Current.Resources["m_FireBrush"];
						}
						case ПеречислениеТипыЗонКонтроля.Технологическая:
						{
							return App.Current.Resources["m_TechBrush"];
						}
					}
				}
				else if (typeof(ПеречислениеТипРаздела) == value.GetType())
				{
					// This is the same section mapping DeskToBrushConverter uses, except that an
					// unmatched value here ends in m_TechBrush instead of "LightGray".
					switch ((ПеречислениеТипРаздела)value)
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
				else if (typeof(TreeItems.ПеречислениеТипШлейфа) == value.GetType())
				{
					switch ((TreeItems.ПеречислениеТипШлейфа)value)
					{
						case TreeItems.ПеречислениеТипШлейфа.Охранный:
							return App.Current.Resources["m_AlarmBrush"];
						case TreeItems.ПеречислениеТипШлейфа.Пожарный:
                            {
                                // The parameter must be a boxed bool. A ConverterParameter written
                                // as the string "True" fails the `is bool` test and gives
                                // m_FireBrush. Only a real true turns this case into m_TechBrush.
                                if(parameter is bool && (bool)parameter)
                                {
									return App.Current.Resources["m_TechBrush"];
								}else
                                {
									return App.Current.Resources["m_FireBrush"];
								}
							}
						case TreeItems.ПеречислениеТипШлейфа.Технологический:
							return App.Current.Resources["m_TechBrush"];
					}
				}
				else if (typeof(TreeItems.ПеречислениеТипАИ) == value.GetType())
				{
					switch ((TreeItems.ПеречислениеТипАИ)value)
					{
						case TreeItems.ПеречислениеТипАИ.Технологический:
							return App.Current.Resources["m_TechBrush"];
						case TreeItems.ПеречислениеТипАИ.Пожарный:
							return App.Current.Resources["m_FireBrush"];
					}
				}
				else if (typeof(TreeItems.ПеречислениеТипТампера) == value.GetType())
				{
					switch ((TreeItems.ПеречислениеТипТампера)value)
					{
						case TreeItems.ПеречислениеТипТампера.Технологический:
							return App.Current.Resources["m_TechBrush"];
						case TreeItems.ПеречислениеТипТампера.ОхранныйТампер:
							return App.Current.Resources["m_AlarmBrush"];
					}
				}
				else if (typeof(TreeItems.ПеречислениеТипРеле) == value.GetType())
				{
					switch ((TreeItems.ПеречислениеТипРеле)value)
					{
						case TreeItems.ПеречислениеТипРеле.ОхранноеРеле:
							return App.Current.Resources["m_AlarmBrush"];
						// The stacked case labels let three relay types share m_FireBrush.
						case TreeItems.ПеречислениеТипРеле.РелеПожаротушения:
						case TreeItems.ПеречислениеТипРеле.ПожарноеРеле:
						case TreeItems.ПеречислениеТипРеле.РелеДымоудаления:
							return App.Current.Resources["m_FireBrush"];
						case TreeItems.ПеречислениеТипРеле.ТехнологическоеРеле:
							return App.Current.Resources["m_TechBrush"];
					}
				}
				else if (typeof(TreeItems.ПеречислениеТипКлюча) == value.GetType())
				{
					switch ((TreeItems.ПеречислениеТипКлюча)value)
					{
						case TreeItems.ПеречислениеТипКлюча.ОхранныйКлюч:
							return App.Current.Resources["m_AlarmBrush"];
						case TreeItems.ПеречислениеТипКлюча.ПожарныйКлюч:
						// Likewise, three key types share m_FireBrush.
						case TreeItems.ПеречислениеТипКлюча.КлючПожаротушения:
						case TreeItems.ПеречислениеТипКлюча.КлючДымоудаления:
							return App.Current.Resources["m_FireBrush"];
						case TreeItems.ПеречислениеТипКлюча.ТехнологическоеУпр:
							return App.Current.Resources["m_TechBrush"];
					}
				}
				else if (typeof(TreeItems.ПеречислениеТипВТС) == value.GetType())
				{
					switch ((TreeItems.ПеречислениеТипВТС)value)
					{
						case TreeItems.ПеречислениеТипВТС.ОхранныйВТС:
							return App.Current.Resources["m_AlarmBrush"];
						case TreeItems.ПеречислениеТипВТС.ПожарныйВТС:
							return App.Current.Resources["m_FireBrush"];
						case TreeItems.ПеречислениеТипВТС.Технологический:
							return App.Current.Resources["m_TechBrush"];
					}
				}
			}
			catch
			{
			}
			// Reached in three situations: the type is none of the handled enums, its value has no
			// case (for example a ПеречислениеТипАИ other than Технологический or Пожарный), or an
			// exception was caught.
			return App.Current.Resources["m_TechBrush"];
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
    }
}

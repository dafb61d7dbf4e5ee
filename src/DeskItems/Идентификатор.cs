/*
 * Holds one identifier as a DependencyObject whose every property is a dependency property wrapped
 * by a CLR setter that also raises PropertyChanged, so a change made with SetValue directly raises
 * no PropertyChanged. The setters of ID, Тип and Наименование also announce DisplayName, which is
 * rebuilt on each read from a resource prefix, the localized type, a three-digit ID and the name.
 * The constructor fills in type, name, a private copy of the default key, an ID from
 * UIHelpers.GetValidIDID and an icon taken from application resources.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Constructor.UI;

namespace Constructor.DeskItems
{
    public class Идентификатор : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public static readonly DependencyProperty ОпцииProperty = DependencyProperty.Register("Опции", typeof(ПеречислениеОпцииИдентификатора), typeof(Идентификатор));
        public ПеречислениеОпцииИдентификатора Опции
        {
            get => (ПеречислениеОпцииИдентификатора)GetValue(ОпцииProperty);
            // Each setter raises PropertyChanged even when the new value equals the old one.
            set
            {
                SetValue(ОпцииProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Опции)));
            }
        }

        public static readonly DependencyProperty НазначениеProperty = DependencyProperty.Register("Назначение", typeof(ПеречислениеНазначениеИдентификатора), typeof(Идентификатор));
        [Display(Name = "m_имяНазначение")]
        public ПеречислениеНазначениеИдентификатора Назначение
        {
            get => (ПеречислениеНазначениеИдентификатора)GetValue(НазначениеProperty);
            set
            {
                SetValue(НазначениеProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Назначение)));
            }
        }

        public static readonly DependencyProperty IDItemsCountProperty = DependencyProperty.Register("IDItemsCount", typeof(int), typeof(Идентификатор));
        public int IDItemsCount
        {
            get => (int)GetValue(IDItemsCountProperty);
            set
            {
                SetValue(IDItemsCountProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IDItemsCount)));
            }
        }

        /// <summary>
        /// Default key of sixteen characters; the constructor gives every new instance its own
        /// copy.
        /// </summary>
        private static char[] ключТМ = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        /// <summary>
        /// The getter hands out the stored array itself, so editing its elements changes this
        /// instance's key without any PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty КлючТМProperty = DependencyProperty.Register("КлючТМ", typeof(char[]), typeof(Идентификатор));
        public char[] КлючТМ
        {
            get => (char[])GetValue(КлючТМProperty);
            set
            {
                SetValue(КлючТМProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(КлючТМ)));
            }
        }

        /// <summary>
        /// Computed on each read and never announced: with IDItemsCount 3 and Тип Управление it is
        /// false; with any other type, or a count of 0, it is true.
        /// </summary>
        public bool CanChangeType => IDItemsCount == 0 || Тип != ПеречислениеТипИдентификатора.Управление;

        public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(Идентификатор));
        [Bindable(true)]
        public ImageSource IconImage
        {
            get => (ImageSource)GetValue(IconImageProperty);
            set
            {
                SetValue(IconImageProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IconImage)));
            }
        }

        public static readonly DependencyProperty IDProperty = DependencyProperty.Register("ID", typeof(int), typeof(Идентификатор));
        public int ID
        {
            get => (int)GetValue(IDProperty);
            // DisplayName shows ID, so its change is announced as well.
            set
            {
                SetValue(IDProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ID)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        public static readonly DependencyProperty ТипProperty = DependencyProperty.Register("Тип", typeof(ПеречислениеТипИдентификатора), typeof(Идентификатор));
        public ПеречислениеТипИдентификатора Тип
        {
            get => (ПеречислениеТипИдентификатора)GetValue(ТипProperty);
            set
            {
                SetValue(ТипProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Тип)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        public static readonly DependencyProperty НаименованиеProperty = DependencyProperty.Register("Наименование", typeof(string), typeof(Идентификатор));
        public string Наименование
        {
            get => (string)GetValue(НаименованиеProperty);
            set
            {
                SetValue(НаименованиеProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Наименование)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        /// <summary>
        /// ID.ToString("D3") pads to at least three digits: 7 gives "007", 1234 stays "1234" and -5
        /// gives "-005". It reads Application.Current, so reading it with no running WPF
        /// application throws.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return Application.Current.Resources["m_имяИ"] + " " + FieldNameHelper.GetLocalizedName(Тип) + " "
                                    + ID.ToString("D3") + " "
                                    + Наименование;
            }
        }

        /// <summary>
        /// Both parameters have defaults, so a call with no arguments creates an identifier of type
        /// Управление with the default name; no handler can be attached yet, so the setters'
        /// notifications here reach no one.
        /// </summary>
        public Идентификатор(ПеречислениеТипИдентификатора Тип = ПеречислениеТипИдентификатора.Управление, string Наименование = @"...")
        {
            this.Тип = Тип;
            this.Наименование = Наименование;
            КлючТМ = (char[])ключТМ.Clone();
            // The ID is assigned after type and name, and whatever GetValidIDID returns is stored
            // as it is.
            ID = UI.UIHelpers.GetValidIDID();

            // Throws if the m_imgDirection_16x16 resource is missing (a null cast, then .Source)
            // or is not an Image.
            IconImage = ((System.Windows.Controls.Image)Application.Current.Resources["m_imgDirection_16x16"]).Source;
        }
    }
}

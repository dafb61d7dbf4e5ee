/*
 * Holds the editable state of one control zone as WPF dependency properties, and all setters
 * except ParentAccessorsList's, plus AddAccessor and RemoveAccessor, raise INotifyPropertyChanged
 * by hand after storing. The constructor sets, in order, the type, the name, an ID from UIHelpers,
 * an empty accessor list and an icon from application resources. DisplayName is rebuilt on every
 * read from a resource prefix, the localised type, the padded ZoneID and the name, and each setter
 * that feeds it also raises DisplayName. CanChangeType is likewise computed on read from
 * FolderedItems and the accessor list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Constructor.UI;

namespace Constructor.DeskItems
{
    /// <summary>
    /// Model item for a control zone. Its type change is gated by the foldered item count and by
    /// its parent accessors.
    /// </summary>
    public class ЗонаКонтроля : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by hand from the setters and the accessor methods; the properties are registered
        /// without change callbacks, so SetValue alone never raises it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Registered without metadata, so a new zone starts with 0 folded items, one of the two
        /// conditions CanChangeType needs.
        /// </summary>
        public static readonly DependencyProperty FolderedItemsProperty = DependencyProperty.Register("FolderedItems", typeof(int), typeof(ЗонаКонтроля));
        public int FolderedItems
        {
            get => (int)GetValue(FolderedItemsProperty);
            set
            {
                SetValue(FolderedItemsProperty, value);
                // Raised on every set, even when the value is unchanged. CanChangeType reads
                // FolderedItems but gets no event of its own, so a view showing it must re-read
                // it.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FolderedItems)));
            }
        }

        /// <summary>
        /// Throws if ParentAccessorsList is null. The constructor always sets a new list.
        /// </summary>
        public bool CanChangeType => FolderedItems == 0 && ParentAccessorsList.Count == 0;

        public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(ЗонаКонтроля));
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

        public static readonly DependencyProperty ZoneIDProperty = DependencyProperty.Register("ZoneID", typeof(int), typeof(ЗонаКонтроля));
        public int ZoneID
        {
            get => (int)GetValue(ZoneIDProperty);
            // DisplayName shows ZoneID, so its change is announced as well.
            set
            {
                SetValue(ZoneIDProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ZoneID)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }
        /// <summary>
        /// The setter raises no event. AddAccessor and RemoveAccessor change the same list object
        /// in place, so the stored reference never changes and they raise ParentAccessorsList
        /// themselves.
        /// </summary>
        public static readonly DependencyProperty ParentAccessorsListProperty = DependencyProperty.Register("ParentAccessorsList", typeof(List<object>), typeof(ЗонаКонтроля));
        public List<object> ParentAccessorsList
        {
            get => (List<object>)GetValue(ParentAccessorsListProperty);
            set
            {
                SetValue(ParentAccessorsListProperty, value);
            }
        }
        public void RemoveAccessor(object accessor)
        {
            // Remove has no null guard here, unlike in Направление.
            ParentAccessorsList.Remove(accessor);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParentAccessorsList)));
        }
        public void AddAccessor(object accessor)
        {
            if (accessor != null)
                ParentAccessorsList.Add(accessor);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParentAccessorsList)));
        }

        public static readonly DependencyProperty ТипProperty = DependencyProperty.Register("Тип", typeof(ПеречислениеТипыЗонКонтроля), typeof(ЗонаКонтроля));
        public ПеречислениеТипыЗонКонтроля Тип
        {
            get => (ПеречислениеТипыЗонКонтроля)GetValue(ТипProperty);
            set
            {
                SetValue(ТипProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Тип)));
                // DisplayName includes the localised type, so it is re-announced.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        public static readonly DependencyProperty ДвойнаяСработкаProperty = DependencyProperty.Register("ДвойнаяСработка", typeof(bool), typeof(ЗонаКонтроля));
        [Display(Name = "m_имяДвойнаяСработка")]
        [Description("m_текстДвойнаяСработка")]
        public bool ДвойнаяСработка
        {
            get => (bool)GetValue(ДвойнаяСработкаProperty);
            set
            {
                SetValue(ДвойнаяСработкаProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ДвойнаяСработка)));
            }
        }
        public static readonly DependencyProperty НаименованиеProperty = DependencyProperty.Register("Наименование", typeof(string), typeof(ЗонаКонтроля));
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
        /// For ZoneID 12 and name "Склад" the result is the m_имяЗК resource text, a space, the
        /// localised type, then " 012 Склад".
        /// </summary>
        public string DisplayName
        {
            get
            {
                // For example, ZoneID 5 gives "005". Values of a thousand or more keep all their
                // digits.
                return Application.Current.Resources["m_имяЗК"] + " " + FieldNameHelper.GetLocalizedName(Тип) + " "
                                    + ZoneID.ToString("D3") + " "
                                    + Наименование;
            }
        }

        /// <summary>
        /// Тип and Наименование are set before ZoneID, so their DisplayName events fire while
        /// ZoneID is still 0. No handler can subscribe before the constructor returns, so those
        /// events reach no one.
        /// </summary>
        public ЗонаКонтроля(ПеречислениеТипыЗонКонтроля Тип = ПеречислениеТипыЗонКонтроля.Пожарная, string Наименование = @"...")
        {
            this.Тип = Тип;
            this.Наименование = Наименование;
            ZoneID = UI.UIHelpers.GetValidZoneID();
            // Created after the ID, so AddAccessor, RemoveAccessor and CanChangeType find a list
            // on every constructed zone unless it is later replaced with null.
            ParentAccessorsList = new List<object>();
            // The resource must be an Image, or the cast or the Source read throws and no zone is
            // returned.
            IconImage = ((System.Windows.Controls.Image)Application.Current.Resources["m_imgZone_16x16"]).Source;
        }
    }
}

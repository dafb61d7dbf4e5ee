/*
 * Holds the editable state of one section as WPF dependency properties: four shared flags, three
 * counts of linked directions and floors, a list of parent accessors, the type, the name and an
 * ID. Setters raise INotifyPropertyChanged by hand after storing. The counts, the type and the
 * accessor list together decide CanChangeType, which is computed on each read and has no event of
 * its own. DisplayName is rebuilt from a resource prefix, the localised type, the padded ChapterID
 * and the name, and the setters of those three inputs re-announce it. The DeskChapter given to the
 * constructor is kept only so InvalidateContent can ask it to redraw.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Constructor.Desk;
using Constructor.UI;

namespace Constructor.DeskItems
{
    /// <summary>
    /// Model item for a section. It keeps counts of linked items and a list of parent accessors,
    /// and these gate type changes.
    /// </summary>
    public class Раздел : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a listener subscribes; every raise uses ?. so setters work with no listeners.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///  для отображения общих свойств
        /// </summary>
        public static readonly DependencyProperty ОбщееОповещениеProperty = DependencyProperty.Register("ОбщееОповещение", typeof(bool), typeof(Раздел));
        /// <summary>
        /// Each of the four flags is a plain bool that starts false, since Register gets no
        /// metadata. Its Display and Description attributes hold key names in the same m_ form as
        /// the resource keys DisplayName reads.
        /// </summary>
        [Display(Name = "m_имяОбщееОповещение")]
        [Description("m_текстОбщееОповещение")]
        public bool ОбщееОповещение
        {
            get => (bool)GetValue(ОбщееОповещениеProperty);
            set
            {
                SetValue(ОбщееОповещениеProperty, value);
                // Raised on every set, even when the value is the same, because no old and new
                // values are compared first.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ОбщееОповещение)));
            }
        }

        public static readonly DependencyProperty ОбщийПускProperty = DependencyProperty.Register("ОбщийПуск", typeof(bool), typeof(Раздел));
        [Display(Name = "m_имяОбщийПуск")]
        [Description("m_текстОбщийПуск")]
        public bool ОбщийПуск
        {
            get => (bool)GetValue(ОбщийПускProperty);
            set
            {
                SetValue(ОбщийПускProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ОбщийПуск)));
            }
        }

        public static readonly DependencyProperty ОбщаяБлокировкаProperty = DependencyProperty.Register("ОбщаяБлокировка", typeof(bool), typeof(Раздел));
        [Display(Name = "m_имяОбщаяБлокировка")]
        [Description("m_текстОбщаяБлокировка")]
        public bool ОбщаяБлокировка
        {
            get => (bool)GetValue(ОбщаяБлокировкаProperty);
            set
            {
                SetValue(ОбщаяБлокировкаProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ОбщаяБлокировка)));
            }
        }
        public static readonly DependencyProperty ОбщаяАвтоматикаProperty = DependencyProperty.Register("ОбщаяАвтоматика", typeof(bool), typeof(Раздел));
        [Display(Name = "m_имяОбщаяАвтоматика")]
        [Description("m_текстОбщаяАвтоматика")]
        public bool ОбщаяАвтоматика
        {
            get => (bool)GetValue(ОбщаяАвтоматикаProperty);
            set
            {
                SetValue(ОбщаяАвтоматикаProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ОбщаяАвтоматика)));
            }
        }

        /// <summary>
        /// Starts at 0. Any nonzero value makes CanChangeType false whatever the type, so one
        /// linked direction blocks a type change of any section.
        /// </summary>
        public static readonly DependencyProperty DirectionItemsCountProperty = DependencyProperty.Register("DirectionItemsCount", typeof(int), typeof(Раздел));
        public int DirectionItemsCount
        {
            get => (int)GetValue(DirectionItemsCountProperty);
            set
            {
                SetValue(DirectionItemsCountProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DirectionItemsCount)));
            }
        }

        /// <summary>
        /// FlorItemsCount and TechFlorItemsCount block a type change only while Тип is
        /// РазделДымоудаления; for every other type CanChangeType ignores them.
        /// </summary>
        public static readonly DependencyProperty FlorItemsCountProperty = DependencyProperty.Register("FlorItemsCount", typeof(int), typeof(Раздел));
        public int FlorItemsCount
        {
            get => (int)GetValue(FlorItemsCountProperty);
            set
            {
                SetValue(FlorItemsCountProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FlorItemsCount)));
            }
        }

        /// <summary>
        /// Kept apart from ordinary floors but weighed the same by CanChangeType: a nonzero value
        /// in either count blocks a type change of a smoke-removal section.
        /// </summary>
        public static readonly DependencyProperty TechFlorItemsCountProperty = DependencyProperty.Register("TechFlorItemsCount", typeof(int), typeof(Раздел));
        public int TechFlorItemsCount
        {
            get => (int)GetValue(TechFlorItemsCountProperty);
            set
            {
                SetValue(TechFlorItemsCountProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TechFlorItemsCount)));
            }
        }

        /// <summary>
        /// All three must hold: no directions, no parents, and floors only matter for smoke-removal
        /// sections. For example, a fire-alarm section with 3 floors may change type, while a
        /// smoke-removal section with 3 floors may not.
        /// </summary>
        public bool CanChangeType => DirectionItemsCount == 0 &&
                                     ((TechFlorItemsCount == 0 && FlorItemsCount == 0) || Тип != ПеречислениеТипРаздела.РазделДымоудаления) &&
                                     ParentAccessorsList.Count == 0;


        public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(Раздел));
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

        /// <summary>
        /// The setter also announces DisplayName, which shows the ID.
        /// </summary>
        public static readonly DependencyProperty ChapterIDProperty = DependencyProperty.Register("ChapterID", typeof(int), typeof(Раздел));
        public int ChapterID
        {
            get => (int)GetValue(ChapterIDProperty);
            set
            {
                SetValue(ChapterIDProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ChapterID)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        /// <summary>
        /// Registered under the name ParentAccessor although the wrapper is ParentAccessorsList,
        /// with no default, so the value stays null until the constructor assigns a list.
        /// </summary>
        public static readonly DependencyProperty ParentAccessorProperty = DependencyProperty.Register("ParentAccessor", typeof(List<object>), typeof(Раздел));
        public List<object> ParentAccessorsList
        {
            get => (List<object>)GetValue(ParentAccessorProperty);
            set
            {
                // No event here. AddAccessor and RemoveAccessor mutate the same list in place, so
                // the stored reference does not change and they raise ParentAccessorsList
                // themselves. After a null is assigned, both methods throw, and CanChangeType
                // throws once its first two conditions hold.
                SetValue(ParentAccessorProperty, value);
            }
        }
        /// <summary>
        /// Set only through the constructor. InvalidateContent uses it with no null check, so a
        /// section built with a null desk chapter throws there.
        /// </summary>
        private Constructor.Desk.DeskChapter deskChapter;  //нужно для синхронизации свойств
                                                           //при открытии папки остается открыт описатель раздела
        public void InvalidateContent()
        {
            // Redraws the chapter while keeping its current minimized state.
            deskChapter.Invalidate(deskChapter.IsMinimized);

        }
        public void RemoveAccessor(object accessor)
        {
            // Removing an object that is not in the list is a no-op, but the change event is still
            // raised.
            ParentAccessorsList.Remove(accessor);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParentAccessorsList)));
        }
        public void AddAccessor(object accessor)
        {
            // Null is not added, yet listeners are notified either way.
            if (accessor != null)
                ParentAccessorsList.Add(accessor);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParentAccessorsList)));
        }

        public static readonly DependencyProperty ТипProperty = DependencyProperty.Register("Тип", typeof(ПеречислениеТипРаздела), typeof(Раздел));
        public ПеречислениеТипРаздела Тип
        {
            get => (ПеречислениеТипРаздела)GetValue(ТипProperty);
            set
            {
                // CanChangeType also reads Тип, but only Тип and DisplayName are announced.
                SetValue(ТипProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Тип)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        public static readonly DependencyProperty НаименованиеProperty = DependencyProperty.Register("Наименование", typeof(string), typeof(Раздел));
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
        /// D3 only sets a minimum width: ChapterID 1234 stays "1234". With name "Склад" and ID 7
        /// the string ends in " 007 Склад".
        /// </summary>
        public string DisplayName
        {
            get
            {
                // The ID is padded to three digits, for example 42 gives "042".
                return Application.Current.Resources["m_имяР"] + " " + FieldNameHelper.GetLocalizedName(Тип) + " "
                                    + ChapterID.ToString("D3") + " "
                                    + Наименование;
            }
        }

        /// <summary>
        /// Assumes the "m_imgChapter_16x16" resource is an Image. The list is created before any
        /// accessor can be added.
        /// </summary>
        public Раздел(Constructor.Desk.DeskChapter deskChapter, ПеречислениеТипРаздела Тип = ПеречислениеТипРаздела.РазделПС, string Наименование = @"...")
        {
            // Тип and Наименование are set first. Their DisplayName events reach no one, because
            // no handler can subscribe before the constructor returns, and ChapterID is still 0 at
            // that point.
            this.Тип = Тип;
            this.Наименование = Наименование;
            ChapterID = UI.UIHelpers.GetValidChapterID();
            ParentAccessorsList = new List<object>();
            // Assigned after the list and before the icon. The constructor itself never calls into
            // the chapter.
            this.deskChapter = deskChapter;
            // The icon is read last, so if this throws, the section is discarded even though every
            // other field is already set.
            IconImage = ((System.Windows.Controls.Image)Application.Current.Resources["m_imgChapter_16x16"]).Source;
        }
    }
}

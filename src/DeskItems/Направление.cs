/*
 * Describes one direction as a DependencyObject with change notification done two ways: Тип and
 * Назначение carry metadata defaults and a shared callback that announces DeskSelf, the object
 * itself, whenever their value changes, while the other properties raise PropertyChanged from
 * their CLR setters. ParentAccessorsList collects accessor objects through AddAccessor and
 * RemoveAccessor and, with two counters, decides CanChangeType. DisplayName is rebuilt on each
 * read from a resource prefix, the localized type, option text for the Дымоудаление type, a
 * three-digit DirectionID and the name. The constructor assigns type, an ID from
 * UIHelpers.GetValidDirectionID, name, an empty accessor list and an icon.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media;
using Constructor.UI;

namespace Constructor.DeskItems
{
    public class Направление : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Returns the instance itself; announcing a change under this name makes bindings that
        /// take the whole object read it again after Тип or Назначение change.
        /// </summary>
        public Направление DeskSelf => this;

        /// <summary>
        /// The callback runs only when the effective value changes, so setting Тип to its current
        /// value, including the default Оповещения, announces nothing; the setter itself raises no
        /// PropertyChanged for Тип or DisplayName.
        /// </summary>
        public static readonly DependencyProperty ТипProperty = DependencyProperty.Register("Тип", typeof(ПеречислениеТипыНаправлений), typeof(Направление), new PropertyMetadata(ПеречислениеТипыНаправлений.Оповещения, new PropertyChangedCallback(OnDeskSelfChanged)));

        public ПеречислениеТипыНаправлений Тип
        {
            get => (ПеречислениеТипыНаправлений)GetValue(ТипProperty);
            set
            {
                SetValue(ТипProperty, value);
            }
        }

        public static readonly DependencyProperty НазначениеProperty = DependencyProperty.Register("Назначение", typeof(ПеречислениеНазначениеНаправления), typeof(Направление), new PropertyMetadata(ПеречислениеНазначениеНаправления.ПожарнаяCигнализация, new PropertyChangedCallback(OnDeskSelfChanged)));
        [Display(Name = "m_имяНазначение")]
        public ПеречислениеНазначениеНаправления Назначение
        {
            get => (ПеречислениеНазначениеНаправления)GetValue(НазначениеProperty);
            set
            {
                SetValue(НазначениеProperty, value);
            }
        }

        /// <summary>
        /// Shared by Тип and Назначение; it raises only the DeskSelf notification, not one for the
        /// property that changed.
        /// </summary>
        private static void OnDeskSelfChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Направление deskSelf = d as Направление;
            if (deskSelf != null)
            {
                deskSelf.PropertyChanged?.Invoke(deskSelf, new PropertyChangedEventArgs(nameof(deskSelf.DeskSelf)));
            }
        }

        /// <summary>
        /// Its setter also announces DisplayName because the option text appears there, though only
        /// when Тип is Дымоудаление.
        /// </summary>
        public static readonly DependencyProperty ОпцииДУProperty = DependencyProperty.Register("ОпцииДУ", typeof(ПеречислениеОпцииДУ), typeof(Направление));
        [Display(Name = "m_имяОпцииДУ")]
        public ПеречислениеОпцииДУ ОпцииДУ
        {
            get => (ПеречислениеОпцииДУ)GetValue(ОпцииДУProperty);
            set
            {
                SetValue(ОпцииДУProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ОпцииДУ)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        public static readonly DependencyProperty ВремяРаботыProperty = DependencyProperty.Register("ВремяРаботы", typeof(int), typeof(Направление));
        [Display(Name = "m_имяВремяРаботы")]
        public int ВремяРаботы
        {
            get => (int)GetValue(ВремяРаботыProperty);
            set
            {
                SetValue(ВремяРаботыProperty, value); 
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ВремяРаботы)));
            }
        }

        public static readonly DependencyProperty ЗадержкаProperty = DependencyProperty.Register("Задержка", typeof(int), typeof(Направление));
        [Display(Name = "m_имяЗадержка")]
        public int Задержка
        {
            get => (int)GetValue(ЗадержкаProperty);
            set
            {
                SetValue(ЗадержкаProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Задержка)));
            }
        }

        public static readonly DependencyProperty ControlNodesCountProperty = DependencyProperty.Register("ControlNodesCount", typeof(int), typeof(Направление));
        public int ControlNodesCount
        {
            get => (int)GetValue(ControlNodesCountProperty);
            set
            {
                SetValue(ControlNodesCountProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ControlNodesCount)));
            }
        }
        public static readonly DependencyProperty DependencyItemsCountProperty = DependencyProperty.Register("DependencyItemsCount", typeof(int), typeof(Направление));
        public int DependencyItemsCount
        {
            get => (int)GetValue(DependencyItemsCountProperty);
            set
            {
                SetValue(DependencyItemsCountProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DependencyItemsCount)));
            }
        }

        /// <summary>
        /// Read on demand and never announced: one AddAccessor call with a non-null accessor, or
        /// either counter above zero, makes it false; a null list counts as empty.
        /// </summary>
        public bool CanChangeType => (ParentAccessorsList == null || ParentAccessorsList.Count == 0) &&
                                      DependencyItemsCount == 0 &&
                                      ControlNodesCount == 0;


        public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(Направление));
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

        public static readonly DependencyProperty DirectionIDProperty = DependencyProperty.Register("DirectionID", typeof(int), typeof(Направление));
        /// <summary>
        /// The setter announces DisplayName only; no PropertyChanged is raised under the name
        /// DirectionID.
        /// </summary>
        public int DirectionID
        {
            get => (int)GetValue(DirectionIDProperty);
            set
            {
                SetValue(DirectionIDProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        /// <summary>
        /// Registered with no default, so the list is null until set, and the constructor assigns
        /// one. Add and Remove change the list in place without SetValue, which is why both methods
        /// raise PropertyChanged themselves.
        /// </summary>
        public static readonly DependencyProperty ParentAccessorProperty = DependencyProperty.Register("ParentAccessor", typeof(List<object>), typeof(ЗонаКонтроля));
        public List<object> ParentAccessorsList
        {
            get => (List<object>)GetValue(ParentAccessorProperty);
            set
            {
                SetValue(ParentAccessorProperty, value);
            }
        }

        /// <summary>
        /// A null list is replaced by an empty one first, so removal never throws; List.Remove
        /// drops only the first equal entry, and the change is announced even when nothing was
        /// found.
        /// </summary>
        public void RemoveAccessor(object accessor)
        {
            if (ParentAccessorsList == null)
                ParentAccessorsList = new List<object>();
            ParentAccessorsList.Remove(accessor);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParentAccessorsList)));
        }
        /// <summary>
        /// Null accessors are skipped but duplicates are not, so an accessor added twice needs two
        /// RemoveAccessor calls before CanChangeType can turn true.
        /// </summary>
        public void AddAccessor(object accessor)
        {
            if (ParentAccessorsList == null)
                ParentAccessorsList = new List<object>();
            if (accessor != null)
                ParentAccessorsList.Add(accessor);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParentAccessorsList)));
        }



        public static readonly DependencyProperty НаименованиеProperty = DependencyProperty.Register("Наименование", typeof(string), typeof(Направление));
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

        public string DisplayName
        {
            get
            {
                string strOpts = "";
                if (Тип == ПеречислениеТипыНаправлений.Дымоудаление)
                {
                    switch (ОпцииДУ)
                    {
                        case ПеречислениеОпцииДУ.Этаж:
                            strOpts = Application.Current.Resources["m_имяЭтаж"]?.ToString();
                            break;
                        case ПеречислениеОпцииДУ.ТехЭтаж:
                            strOpts = Application.Current.Resources["m_имяТехЭтаж"]?.ToString();
                            break;
                        default:
                            break;
                    }
                    // The space is added even when no option text was found, so for options other
                    // than Этаж and ТехЭтаж, or a missing resource, two spaces end up between type
                    // and number.
                    strOpts += " ";
                }

                // Example: with DirectionID 12 and name "A" the text ends in "012 A", after the
                // prefix, a space, the localized type and a space; DirectionID 1234 keeps all four
                // digits.
                return Application.Current.Resources["m_имяН"] + " " + FieldNameHelper.GetLocalizedName(Тип) + " " + strOpts
                                  + DirectionID.ToString("D3") + " "
                                  + Наименование;
            }
        }

        /// <summary>
        /// With the default Тип no property callback fires, since the value equals the metadata
        /// default; DirectionID is taken before the name is set, and the icon lookup throws if the
        /// m_imgDirection_16x16 resource is missing or is not an Image.
        /// </summary>
        public Направление(ПеречислениеТипыНаправлений Тип = ПеречислениеТипыНаправлений.Оповещения, string Наименование = @"...")
        {
            this.Тип = Тип;
            DirectionID = UI.UIHelpers.GetValidDirectionID();
            this.Наименование = Наименование;
            ParentAccessorsList = new List<object>();
            IconImage = ((System.Windows.Controls.Image)Application.Current.Resources["m_imgDirection_16x16"]).Source;
        }
    }
}

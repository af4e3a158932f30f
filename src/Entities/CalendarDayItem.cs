using System.ComponentModel;

namespace com.albedex.velmevex.Entities {
    /// <summary>
    /// One cell of the month calendar. The cells are bound before the day's movements arrive, so
    /// every change is notified.
    /// </summary>
    public class CalendarDayItem : INotifyPropertyChanged {
        DateTime _date;
        bool _isEnabled;
        bool _outOfMonthView;
        string _subject;
        RecordTypes _recordType = RecordTypes.None;
        Color _color = Colors.Transparent;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Date {
            get { return _date; }
            set {
                _date = value;
                NotifyPropertyChanged(nameof(Date));
                NotifyPropertyChanged(nameof(Day));
                NotifyPropertyChanged(nameof(Month));
                NotifyPropertyChanged(nameof(DayColor));
                NotifyPropertyChanged(nameof(TodayColor));
                NotifyPropertyChanged(nameof(TodayColorBrush));
            }
        }

        public int Day {
            get { return _date.Day; }
        }

        public int Month {
            get { return _date.Month; }
        }

        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                _isEnabled = value;
                NotifyPropertyChanged(nameof(IsEnabled));
                NotifyPropertyChanged(nameof(DayColor));
            }
        }

        public bool OutOfMonthView {
            get { return _outOfMonthView; }
            set {
                _outOfMonthView = value;
                NotifyPropertyChanged(nameof(OutOfMonthView));
                NotifyPropertyChanged(nameof(DayColor));
            }
        }

        public string Subject {
            get { return _subject; }
            set {
                _subject = value;
                NotifyPropertyChanged(nameof(Subject));
            }
        }

        public RecordTypes RecordType {
            get { return _recordType; }
            set {
                _recordType = value;
                NotifyPropertyChanged(nameof(RecordType));
            }
        }

        /// <summary>
        /// The status colour of the day, shown as the dot under the number.
        /// </summary>
        public Color Color {
            get { return _color; }
            set {
                _color = value;
                NotifyPropertyChanged(nameof(Color));
                NotifyPropertyChanged(nameof(ShapeColorBrush));
            }
        }

        /// <summary>
        /// The server record the day's status comes from; null when the day has none.
        /// </summary>
        public MovementPresenceItem MovementPresence { get; set; }

        public Brush ShapeColorBrush {
            get { return new SolidColorBrush(_color); }
        }

        bool IsToday {
            get { return _date.Date == DateTime.Today; }
        }

        /// <summary>
        /// Today is highlighted by a filled circle behind the number.
        /// </summary>
        public Color TodayColor {
            get { return IsToday ? Color.FromArgb("#2B586A") : Colors.Transparent; }
        }

        public Brush TodayColorBrush {
            get { return new SolidColorBrush(TodayColor); }
        }

        /// <summary>
        /// Days of the adjacent months are faded, days without service are grey, today is white on
        /// its circle.
        /// </summary>
        public Color DayColor {
            get {
                if (_outOfMonthView)
                    return Colors.LightGray;
                if (IsToday)
                    return Colors.White;
                if (!_isEnabled)
                    return Colors.DarkGray;
                return Colors.Black;
            }
        }

        private void NotifyPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

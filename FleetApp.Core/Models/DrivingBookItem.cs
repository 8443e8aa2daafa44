/*
 * Holds one logbook trip for display and editing. Times, addresses, distance and parking time are
 * fixed at construction. Only the trip type, the note and the parking-time switch can change. The
 * type and note setters raise change events for themselves and for the strings derived from them,
 * so bound views refresh both. The copy constructor lets an editor change a copy and leave the
 * listed item alone. DrivingBookGroup holds a set of items under one key, such as the day string
 * NameSort gives, for a grouped list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FleetApp.Core.Helpers;
using FleetApp.Sdk.Enums;

namespace FleetApp.Core.Models
{
    /// <summary>
    /// One trip of the logbook: a Start entry paired with the Stop after it.
    /// </summary>
    public class DrivingBookItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor sets these fields directly, so no change events fire while an item is
        /// being built.
        /// </summary>
        private TripType _tripTypeFrom;
        private string _tripNote;

        public event PropertyChangedEventHandler PropertyChanged;

        public DrivingBookItem(DateTime timestampFrom, string addressFrom, int recId, DateTime timestampTo, string addressTo, TimeSpan difference, double distance, TripType tripTypeFrom, string tripNote, TimeSpan? parkingTime)
        {
            TimestampFrom = timestampFrom;
            AddressFrom = addressFrom;
            RecId = recId;
            TimestampTo = timestampTo;
            AddressTo = addressTo;
            Difference = difference;
            Distance = distance;
            _tripTypeFrom = tripTypeFrom;
            _tripNote = tripNote;
            ParkingTime = parkingTime;
        }

        /// <summary>
        /// A copy for editing, so the list keeps its values until a save.
        /// </summary>
        public DrivingBookItem(DrivingBookItem item)
            : this(item.TimestampFrom, item.AddressFrom, item.RecId, item.TimestampTo, item.AddressTo, item.Difference, item.Distance, item.TripTypeFrom, item.TripNote, item.ParkingTime)
        {
            // ParkTimeEnabled is not a constructor parameter, so it is copied here. Without this,
            // the copy would never show its parking time.
            ParkTimeEnabled = item.ParkTimeEnabled;
        }

        public DateTime TimestampFrom { get; }

        public DateTime TimestampTo { get; }

        public string AddressFrom { get; }

        public string AddressTo { get; }

        public int RecId { get; }

        public TimeSpan Difference { get; }

        public double Distance { get; }

        public TimeSpan? ParkingTime { get; }

        public bool ParkTimeEnabled { get; set; }

        public TripType TripTypeFrom
        {
            get { return _tripTypeFrom; }
            set
            {
                _tripTypeFrom = value;
                OnPropertyChanged("TripTypeFrom");
                // TripTypeFromString is computed from the type, so its binding must be told to
                // refresh too.
                OnPropertyChanged("TripTypeFromString");
            }
        }

        public string TripNote
        {
            get { return _tripNote; }
            set
            {
                _tripNote = value;
                OnPropertyChanged("TripNote");
                // TripNoteCount is computed from the note, so it is refreshed with it.
                OnPropertyChanged("TripNoteCount");
            }
        }

        /// <summary>
        /// Counts characters, with a null note as 0. For example, "ab\r\n" counts 4, although
        /// TripNoteWithSpaces makes it "ab ".
        /// </summary>
        public int TripNoteCount => TripNote?.Length ?? 0;

        /// <summary>
        /// The note on one line, as the service keeps it.
        /// </summary>
        public string TripNoteWithSpaces => TripNote?.Replace("\r\n", " ").Replace('\n', ' ');

        public string TripTypeFromString => TripTypeFrom.ToString();

        public string TimeStampFromString => TimestampFrom.ToString("HH:mm");

        public string TimeStampToString => TimestampTo.ToString("HH:mm");

        /// <summary>
        /// For 1 day, 2 hours and 5 minutes this gives "1.02:05". For 45 minutes it gives
        /// "0.00:45", because the day part is always written.
        /// </summary>
        public string DifferenceFormatted => Difference.ToString(TimeHelper.DateFormatDrivingBook);

        /// <summary>
        /// Uses the current culture, so 12.5 km may show as "12,5 km".
        /// </summary>
        public string DistanceFormatted => string.Format("{0} km", Distance);

        /// <summary>
        /// Both the switch and a parking time are needed; an item with no parking time never shows
        /// one.
        /// </summary>
        public bool ShowParkingTime => ParkTimeEnabled && ParkingTime.HasValue;

        /// <summary>
        /// Null when the trip has no parking time.
        /// </summary>
        public string ParkingTimeFormatted => ParkingTime?.ToString(TimeHelper.DateFormatDrivingBook);

        /// <summary>
        /// The day the trip starts on; the logbook groups its trips under it.
        /// </summary>
        public string NameSort => TimestampFrom.ToString("dddd dd-MM-yyyy");

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// The items are copied into the collection at construction. Key holds the group header that a
    /// grouped list shows.
    /// </summary>
    public class DrivingBookGroup<TKey, TItem> : ObservableCollection<TItem>
    {
        public DrivingBookGroup(TKey key, IEnumerable<TItem> items)
            : base(items)
        {
            Key = key;
        }

        public TKey Key { get; }
    }
}

using UnityEngine;

/// <summary>
/// Numbering starts at 1, so default(IOSDateTimePickerMode) is 0 and matches no named mode.
/// </summary>
public enum IOSDateTimePickerMode {
	Time 				= 1, /// A locale-dependent time picker for choosing the hour, minutes, and optionally the AM/PM designation.
	Date 				= 2, /// A locale-dependent date picker that displays months, day, and year.
	DateAndTime			= 3, /// A combined date and time picker for choosing the month day, year, hour, minute, and optionally the AM/PM designation.
	CountdownTimer		= 4  /// A locale-dependent timer for choosing a time interval consisting of hours and minutes
}

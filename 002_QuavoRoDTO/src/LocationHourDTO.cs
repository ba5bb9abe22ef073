/*
 * Opening hours for one day given as an int. Each hour is a long, and the second opening and
 * closing pair is nullable, unlike the first pair.
 */
using System;

namespace QuavoRo.DTO
{
    public class LocationHourDTO
    {
        public int DayOfWeek { get; set; }

        public long OpeningHour { get; set; }

        public long ClosingHour { get; set; }

        public long? SecondOpeningHour { get; set; }

        public long? SecondClosingHour { get; set; }

    }
}

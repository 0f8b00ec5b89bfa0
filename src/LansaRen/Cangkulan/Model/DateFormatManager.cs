/*
 * Custom format strings for day/month/year dates and 24-hour times.
 */
namespace LansaRen.Cangkulan.Model
{
    public class DateFormatManager
    {
        public const string DateFormat = "dd/MM/yyyy";
        public const string TimeFormat = "HH:mm:ss";
    }
}

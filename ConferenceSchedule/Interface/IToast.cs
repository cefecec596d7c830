/*
 * Shows a short or long transient message.
 */
namespace ConferenceSchedule.Interface
{
    public interface IToast
    {
        void MakeToastShort(string message);
        void MakeToastLong(string message);
    }
}

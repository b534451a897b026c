/*
 * Passes an async job's outcome to subscribers: OnCompletion raises Completion and OnCancel raises
 * Cancel, each with a tag and text. With no subscriber, nothing happens.
 */
namespace com.zenrerio.app.Helper
{
    public class AsyncMsg
    {
        public delegate void AsyncMsgEventHandler(object tag, string e);

        public event AsyncMsgEventHandler Completion;
        public event AsyncMsgEventHandler Cancel;

        public void OnCompletion(object tag = null, string e = null)
        {
            Completion?.Invoke(tag, e);
        }

        public void OnCancel(object tag, string e)
        {
            Cancel?.Invoke(tag, e);
        }
    }
}

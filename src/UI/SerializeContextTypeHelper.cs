/*
 * Holds a SerializeContextType value together with a private integer uid set at construction.
 */
namespace Constructor.UI
{
    public class SerializeContextTypeHelper
    {
        private int uid;

        public SerializeContextType type;

        public SerializeContextTypeHelper(SerializeContextType type, int uid)
        {
            this.type = type;
            this.uid = uid;
        }
    }
}

/*
 * Change details plus a writable Cancel flag, the only mutable member, which starts false.
 */
using TorveRex.Bizlogic.Profile;

namespace MessageObject
{
    public class ProfileChangingArgs : ProfileChangedArgs
    {
        public bool Cancel
        {
            get;
            set;
        }
        public ProfileChangingArgs(ProfileChangeType changeType, string section, string entry, object value)
            : base(changeType, section, entry, value)
        {
        }
    }
}

/*
 * Immutable event data for one profile change. The constructor fixes the change type, section,
 * entry and value, and read-only properties expose them. Value is typed as object, so callers cast
 * it themselves, and null is accepted for every reference argument.
 */
using System;
using TorveRex.Bizlogic.Profile;

namespace MessageObject
{
    public class ProfileChangedArgs : EventArgs
    {
        private readonly ProfileChangeType changeType;
        private readonly string section;
        private readonly string entry;
        private readonly object value;
        public ProfileChangeType ChangeType
        {
            get { return changeType; }
        }
        public string Section
        {
            get { return section; }
        }
        public string Entry
        {
            get { return entry; }
        }
        public object Value
        {
            get { return value; }
        }
        public ProfileChangedArgs(ProfileChangeType changeType, string section, string entry, object value)
        {
            this.changeType = changeType;
            this.section = section;
            this.entry = entry;
            this.value = value;
        }
    }
}

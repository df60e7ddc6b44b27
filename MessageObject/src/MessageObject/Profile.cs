using System;
using System.IO;

namespace MessageObject
{
    /// <summary>
    /// The base of the profile files (Properties, XmlBased): a file name, a read-only flag and
    /// the file name a profile takes when none is given, which is the program's own path
    /// without its extension plus the extension that DefaultName of the kind of profile adds.
    /// </summary>
    public abstract class Profile : ICloneable
    {
        private string name;

        private bool readOnly;

        protected Profile()
        {
            name = DefaultName;
        }

        protected Profile(string fileName)
        {
            name = fileName;
        }

        protected Profile(Profile profile)
        {
            name = profile.name;
            readOnly = profile.readOnly;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public abstract string DefaultName { get; }

        /// <summary>
        /// The start folder and the file name of the running program without its extension
        /// (C:\Tool\DetectionTool2 for C:\Tool\DetectionTool2.exe).
        /// </summary>
        protected string DefaultNameWithoutExtension
        {
            get
            {
                string program = AppDomain.CurrentDomain.FriendlyName;
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileNameWithoutExtension(program));
            }
        }

        /// <summary>
        /// Throws when the profile has no file name to work on.
        /// </summary>
        protected internal void VerifyName()
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException("profile has no file name");
            }
        }

        public abstract object Clone();
    }
}

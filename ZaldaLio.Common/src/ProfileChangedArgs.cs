using System;
using System.Diagnostics.CodeAnalysis;
using TorveRex.Bizlogic.Profile;

namespace ZaldaLio.Common
{
    /// <summary>
    /// Аргументы событий изменения профиля.
    /// </summary>
    public class ProfileChangedArgs : EventArgs
    {
        /// <summary>
        /// All four values are set once in the constructor and are read-only afterwards, so no
        /// handler can change what later handlers of the same event see.
        /// </summary>
        private readonly ProfileChangeType changeType;
        private readonly string entry;
        private readonly string section;
        private readonly object value;

        /// <summary>
        /// Инициализировать новый экземпляр класса ProfileChangedArgs.
        /// </summary>
        /// <param name="changeType">Тип изменений в профиле.</param>
        /// <param name="section">Имя обрабатываемой секции профайла.</param>
        /// <param name="entry">Имя обрабатываемого параметра, находящегося в указанной секции. Если параметр
        /// отсутствует, null.</param>
        /// <param name="value">Значение обрабатываемого параметра или null. Для удаляемых параметров null.</param>
        public ProfileChangedArgs(ProfileChangeType changeType, string section, string entry, object value)
        {
            this.changeType = changeType;
            this.section = section;
            this.entry = entry;

            // Value is null both for removed parameters and for a stored null, so use ChangeType
            // to tell the two apart.
            this.value = value;
        }

        /// <summary>
        /// Код причины вызова события
        /// </summary>
        public ProfileChangeType ChangeType
        {
            get { return changeType; }
        }

        /// <summary>
        /// Указывает имя обрабатываемой секции профайла.
        /// </summary>
        public string Section
        {
            get { return section; }
        }

        /// <summary>
        /// Указывает имя обрабатываемого параметра, находящегося в указанной секции. Если параметр отсутствует,
        /// содержит значение null.
        /// </summary>
        public string Entry
        {
            get { return entry; }
        }

        /// <summary>
        /// Указывает значение обрабатываемого параметра или значение null. Для удаляемых параметров содержит значение
        /// null.
        /// </summary>
        public object Value
        {
            get { return value; }
        }
    }

    /// <summary>
    /// Аргументы события, предшествующего изменению профиля.
    /// </summary>
    public class ProfileChangingArgs : ProfileChangedArgs
    {
        /// <summary>
        /// This is the only mutable state. Every handler of one event receives the same instance,
        /// so a later handler sees and can overturn an earlier handler's Cancel. It starts as
        /// false.
        /// </summary>
        private bool cancel;

        /// <summary>
        /// Инициализировать новый экземпляр класса ProfileChangingArgs.
        /// </summary>
        /// <param name="changeType">Тип изменений в профиле.</param>
        /// <param name="section">Имя обрабатываемой секции профайла.</param>
        /// <param name="entry">Имя обрабатываемого параметра, находящегося в указанной секции. Если параметр
        /// отсутствует, null.</param>
        /// <param name="value">Значение обрабатываемого параметра или null. Для удаляемых параметров null.</param>
        public ProfileChangingArgs(ProfileChangeType changeType, string section, string entry, object value)
            : base(changeType, section, entry, value)
        {
        }

        /// <summary>
        /// Признак отмены изменения профиля.
        /// </summary>
        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
    }
}

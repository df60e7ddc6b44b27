using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alvorio.Controls
{
    /// <summary>
    /// A row (or, with IsVirtical, a column) of radio buttons, one per item; Value is the value of
    /// the checked item. Adding items to an empty choice checks the first, so Value always names an
    /// item once there is one; a change of Value raises ValueChanged.
    /// </summary>
    public class EpRadioButtonList : Panel
    {
        /// <summary>One choice: the text shown and the value it stands for.</summary>
        public class RadioItem
        {
            public RadioItem(string text, string value)
            {
                Text = text;
                Value = value;
            }

            public string Text { get; private set; }
            public string Value { get; private set; }

            public override string ToString()
            {
                return Text;
            }
        }

        private class ItemCollection : Collection<RadioItem>
        {
            private readonly EpRadioButtonList m_Owner;

            public ItemCollection(EpRadioButtonList owner)
            {
                m_Owner = owner;
            }

            protected override void InsertItem(int index, RadioItem item)
            {
                base.InsertItem(index, item);
                m_Owner.Rebuild();
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                m_Owner.Rebuild();
            }

            protected override void SetItem(int index, RadioItem item)
            {
                base.SetItem(index, item);
                m_Owner.Rebuild();
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                m_Owner.Rebuild();
            }
        }

        private readonly ItemCollection m_Items;
        private string m_Value = "";
        private bool m_Building;

        public EpRadioButtonList()
        {
            m_Items = new ItemCollection(this);
            Space = 10;
        }

        public event EventHandler ValueChanged;

        public Collection<RadioItem> Items
        {
            get { return m_Items; }
        }

        /// <summary>Lay the buttons out top to bottom instead of left to right.</summary>
        public bool IsVirtical { get; set; }

        /// <summary>Pixels between two buttons.</summary>
        public int Space { get; set; }

        /// <summary>Size the list to its buttons.</summary>
        public bool AutoWidth { get; set; }

        public string Value
        {
            get { return m_Value; }
            set
            {
                string v = value ?? "";
                if (v == m_Value) return;
                m_Value = v;
                foreach (Control c in Controls)
                {
                    RadioButton rb = c as RadioButton;
                    if (rb != null) rb.Checked = ((RadioItem)rb.Tag).Value == v;
                }
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        private void Rebuild()
        {
            m_Building = true;
            try
            {
                Controls.Clear();
                int x = 0, y = 0, right = 0, bottom = 0;
                foreach (RadioItem item in m_Items)
                {
                    RadioButton rb = new RadioButton { Text = item.Text, Tag = item, AutoSize = true, Location = new Point(x, y) };
                    rb.CheckedChanged += Radio_CheckedChanged;
                    Controls.Add(rb);
                    if (IsVirtical) y += rb.PreferredSize.Height + Space;
                    else x += rb.PreferredSize.Width + Space;
                    right = Math.Max(right, rb.Left + rb.PreferredSize.Width);
                    bottom = Math.Max(bottom, rb.Top + rb.PreferredSize.Height);
                }
                if (AutoWidth && m_Items.Count > 0)
                    Size = new Size(right, bottom);
            }
            finally
            {
                m_Building = false;
            }
            bool known = false;
            foreach (RadioItem item in m_Items)
                known |= item.Value == m_Value;
            if (!known)
                Value = m_Items.Count > 0 ? m_Items[0].Value : "";
            else
                foreach (Control c in Controls)
                    ((RadioButton)c).Checked = ((RadioItem)c.Tag).Value == m_Value;
        }

        private void Radio_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (!m_Building && rb.Checked)
                Value = ((RadioItem)rb.Tag).Value;
        }
    }
}

/*
 * Supplies a design-time collection editor whose items are always of type UserPublicKey. It also
 * gives the editor dialog a fixed caption.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using DetectionTool2;

namespace CollectionEditors
{
    internal class TypeListCollectionEditor : CollectionEditor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override CollectionEditor.CollectionForm CreateCollectionForm()
        {
            // The base class builds the standard editor form, and only its title text is replaced.
            CollectionEditor.CollectionForm collectionForm = base.CreateCollectionForm();
            // The CRLF in the caption puts it on two lines.
            collectionForm.Text = "默认根据下级PublicKey加密列表\r\n(列表为用户列表按下级地址数量排序后　组成的密钥数组列表)";
            return collectionForm;
        }

        /// <summary>
        /// Passes the edited collection type to CollectionEditor, which uses it to manage the
        /// items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TypeListCollectionEditor(Type type) : base(type)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type CreateCollectionItemType()
        {
            return typeof(UserPublicKey);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type[] CreateNewItemTypes()
        {
            // This is a single-entry array, so the Add button can create UserPublicKey items and
            // nothing else.
            return new Type[]
            {
                typeof(UserPublicKey)
            };
        }
    }
}

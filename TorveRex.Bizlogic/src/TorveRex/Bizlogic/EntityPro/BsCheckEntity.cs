/*
 * Declares the nested shapes and enums used by section checking. A three-level tree of check items
 * runs from BSCheckTitle to BSCheckItem to BSCheckItemChild. Each level holds its children in a
 * list and points to its parent only by a name string, not by reference. The enums classify the
 * check type, the file under check, the bid-file variant and the outcome of a signature and seal
 * check. Other files reach these types through the outer class, for example
 * BSCheckEntity.SignCheckResult.
 */
using System.Collections.Generic;

namespace TorveRex.Bizlogic.EntityPro
{
    public class BSCheckEntity
    {
        /// <summary>
        /// This is the top level of the tree. CheckItemList may be null until it is filled.
        /// </summary>
        public class BSCheckTitle
        {
            public List<BSCheckItem> CheckItemList { get; set; }
            public string Title { get; set; }
            public string Tag { get; set; }
            public string Icon { get; set; }
        }

        /// <summary>
        /// ParentTitle repeats the owning BSCheckTitle.Title as text. Renaming a title without
        /// updating this field breaks any lookup made by name.
        /// </summary>
        public class BSCheckItem
        {
            /// <summary>
            /// CheckTitle.Title*
            /// </summary>
            public string ParentTitle { get; set; }
            public string ItemName { get; set; }
            public string ItemTag { get; set; }
            public string DefaultState { get; set; }
            public string RelateProcessMsg { get; set; }
            public string CheckTime { get; set; }
            public string Icon { get; set; }
            /// <summary>
            /// 项目属性
            /// </summary>
            public string XMType { get; set; }

            /// <summary>
            /// CheckItem数组中的Child结点
            /// </summary>
            public List<BSCheckItemChild> ItemChildList { get; set; }

        }

        /// <summary>
        /// ParentItemName links this child to its BSCheckItem by name. ItemCode joins the parent's
        /// tag with this child's tag.
        /// </summary>
        public class BSCheckItemChild
        {
            /// <summary>
            /// CheckItem.ItemName*
            /// </summary>
            public string ParentItemName { get; set; }
            public string ItemName { get; set; }
            /// <summary>
            /// CheckItem.ItemTag + CheckItem.ItemChildList.ItemTag
            /// </summary>
            public string ItemCode { get; set; }
            public string ItemTag { get; set; }
            public string DefaultState { get; set; }
            public string RelateProcessMsg { get; set; }
            public string CheckTime { get; set; }
            public string Icon { get; set; }
        }


        /// <summary>
        /// Error is the first member, so default(BSCheckType) and any uninitialized field of this
        /// type read as Error.
        /// </summary>
        public enum BSCheckType
        {
            Error,
            EconOnly,
            TBNoEcon,
            TBWithEcon,
            TBNoEcon_TechDoc,
            TBNoEcon_WithTechDoc,
            TBWithEcon_NoTechDoc,
            TBWithEcon_TechDoc


        }

        /// <summary>
        /// The default value of this enum is Error, in the same way as BSCheckType.
        /// </summary>
        public enum BSCheckFile
        {
            Error,
            TBFile,
            Econ,
            Tech,
            Qualification,
            Modality,
            Responsiveness,
            KZJCheck,
            TechContent
        }
        /// <summary>
        /// Unlike the other enums, this one defaults to Origin, because it has no Error member.
        /// </summary>
        public enum TBFileType
        {
            Origin,
            Encrpt,
            Origin_Econ,
            Origin_Tech,
            Encrpt_Econ,
            Encrpt_Tech
        }


        /// <summary>
        /// 签名盖章审核结果
        /// </summary>
        public enum SignCheckResult
        {
            /// <summary>
            /// 签字盖章正常
            /// </summary>
            Complete,
            /// <summary>
            /// 文件中包含着空白页
            /// </summary>
            ContainsNoSignPage,
            /// <summary>
            /// 签字盖章全部为空，未做任何的盖章和签字
            /// </summary>
            NoSign,
            /// <summary>
            /// 文件中的签字盖章过期，或无效
            /// </summary>
            InValidSign,
            /// <summary>
            /// 法人空白页
            /// </summary>
            ContainNoFRSignPage,
            /// <summary>
            /// 项目负责空白页
            /// </summary>
            ContainNoGZSignPage,
            /// <summary>
            /// 单位公章错误
            /// </summary>
            DWErrSign,
            /// <summary>
            /// 法人和项目负责空白页
            /// </summary>
            ContainNoFRAndGZSignPage,
            /// <summary>
            /// 法人空白页和单位公章错误
            /// </summary>
            ContainNoFRSignPageAndDWErrSign,
            /// <summary>
            /// 项目负责空白页和单位公章错误
            /// </summary>
            ContainNoGZSignPageAndDWErrSign,
            /// <summary>
            /// 法人和项目负责空白页和单位公章错误
            /// </summary>
            ContainNoFRGZSignPageAndDWErrSign
        }

        /// <summary>
        /// Records one PDF to check: its display name, its path on disk and the name of its node in
        /// the check tree.
        /// </summary>
        public class SignCheckPDFInfo
        {
            public string FileName { get; set; }
            public string FilePath { get; set; }
            public string FileNodeName { get; set; }
        }
    }
}

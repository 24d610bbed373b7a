using System;
using System.Collections.Generic;
using BLCg;

namespace ElectionsPlayer
{
    public enum BLCGObjectType
    {
        Text,
        Material,
        Graphics
    }

    /// <summary>
    /// Fills one scene tag from the scene-data object's data list (or the captions for caption tags).
    /// </summary>
    public delegate void DlgtFillAutoData(CgTag tag, BLCgScene scene, object dataList);

    /// <summary>
    /// A tag the scene-data classes know: its class ("^choice"), sub-class ("party.name") and fill method.
    /// bIndexed and bFile describe the tag (per slot, graphics file) for the scene designer; nothing reads them.
    /// </summary>
    public class CgRefTag
    {
        public CgRefTag(string strClass, BLCGObjectType eType, DlgtFillAutoData dlgtFill,
            bool bIndexed = true, bool bAllowDate = false, bool bFile = false, bool bAllowCustom = false)
            : this(strClass, "", eType, dlgtFill, bIndexed, bAllowDate, bFile, bAllowCustom)
        {
        }

        public CgRefTag(string strClass, string strSubClass, BLCGObjectType eType, DlgtFillAutoData dlgtFill,
            bool bIndexed = true, bool bAllowDate = false, bool bFile = false, bool bAllowCustom = false)
        {
            Class = strClass;
            SubClass = strSubClass;
            ObjectType = eType;
            FillData = dlgtFill;
            AllowDate = bAllowDate;
            AllowCustom = bAllowCustom;
        }

        public string Class;
        public string SubClass;
        public BLCGObjectType ObjectType;
        public DlgtFillAutoData FillData;
        public bool AllowDate;      // "[date]" after the sub-class' first part: ^choice1.party[Prev1].total
        public bool AllowCustom;    // "{keyword}" format at the end: ^choice1.custom{lastname}, {firstname}
    }

    /// <summary>
    /// A scene tag bound to its reference tag. Names read:
    ///   ^class[slot][.subclass][{custom format}]
    /// slot: 1-based item (Index is 0-based, -1 without a slot); the sub-class' first part may carry a
    /// [date] (Prev1, Prev2.. or YYYY-MM-DD) where the reference tag allows it; a custom format runs from
    /// the first '{' to the end where the reference tag allows it. Caption tags read ^caption.Label.
    /// </summary>
    public class CgTag
    {
        public CgTag(string strName, CgRefTag objRefTag, BLCgTag objTagObject)
        {
            Tag = strName;
            RefTag = objRefTag;
            TagObject = objTagObject;
            if (objTagObject != null)
                OrgText = objTagObject.OrgText;

            // The name must begin with the reference tag's class, and a name shorter than the
            // class throws here. For class ^choice, the name ^choice1.party[Prev1].total leaves
            // 1.party[Prev1].total.
            string strRest = strName.Substring(objRefTag.Class.Length);
            // Everything from the first '{' is cut off before the slot is read, even where custom
            // formats are not allowed, but it is kept as CustomName only where they are.
            // ^choice1.custom{lastname}, {firstname} gives the CustomName {lastname}, {firstname}
            // and leaves 1.custom.
            int nCustom = strRest.IndexOf('{');
            if (nCustom >= 0)
            {
                if (objRefTag.AllowCustom)
                    CustomName = strRest.Substring(nCustom);
                strRest = strRest.Substring(0, nCustom);
            }

            int nDot = strRest.IndexOf('.');
            string strSlot = (nDot < 0) ? strRest : strRest.Substring(0, nDot);
            string strSubClass = (nDot < 0) ? "" : strRest.Substring(nDot + 1);

            int nSlot = 0;
            // A missing slot is valid, and a slot of 0, a negative number or non-digits is not.
            // Index is nSlot - 1 either way: "3" gives 2, "0" gives -1, "-2" gives -3, and a
            // failed parse leaves nSlot 0 and so Index -1.
            Valid = strSlot.Length == 0 || (int.TryParse(strSlot, out nSlot) && nSlot > 0);
            Index = nSlot - 1;

            // ^caption.Label leaves an empty slot and the label as sub-class, and a caption tag
            // without a label is invalid.
            if (IsCaption)
            {
                CaptionLabel = strSubClass;
                Valid = Valid && CaptionLabel.Length > 0;
            }
            else if (objRefTag.AllowDate)
            {
                // The '[' must follow at least one character. In party[Prev1].total '[' is at 5
                // and ']' at 11, which gives the Date Prev1. Without both brackets in that order,
                // Date stays empty.
                int nOpen = strSubClass.IndexOf('[');
                int nClose = strSubClass.IndexOf(']');
                if (nOpen > 0 && nClose > nOpen)
                    Date = strSubClass.Substring(nOpen + 1, nClose - nOpen - 1).Trim();
            }
        }

        public void Dispose()
        {
            TagObject = null;
        }

        public bool IsCaption
        {
            // The class is compared exactly, including case.
            get { return RefTag.Class.Equals("^caption"); }
        }

        public bool UseCustom
        {
            get { return CustomName.Length > 0; }
        }

        /// <summary>The tag with its scene, "Scene/^choice1.votes%"</summary>
        public string TagPath
        {
            get { return string.IsNullOrEmpty(Scene) ? Tag : Scene + "/" + Tag; }
        }

        public string Tag;
        public CgRefTag RefTag;
        public BLCgTag TagObject;
        public string OrgText = null;
        public string Scene = "";
        public int Index = -1;
        public bool Valid = false;
        public string CaptionLabel = "";
        public string CustomName = "";
        public string Date = "";
    }

    /// <summary>
    /// The original text of a scene tag (as the graphics were designed), kept by tag path.
    /// </summary>
    public class CgTagInfo
    {
        public string OrgText = null;

        public static void AddTagInfo(BLCgScene objScene, CgTag objTag, Dictionary<string, CgTagInfo> dctTagInfo)
        {
            CgTagInfo objInfo = new CgTagInfo();
            // A tag whose tag object gave no original text takes the scene's current tag text
            // instead.
            objInfo.OrgText = objTag.OrgText ?? objScene.GetTagText(objTag.Tag);
            // Every access locks the dictionary itself, so any other code touching it must lock
            // the same object. A second add for the same TagPath replaces the first.
            lock (dctTagInfo)
                dctTagInfo[objTag.TagPath] = objInfo;
        }

        public static CgTagInfo FindTagInfo(BLCgScene objScene, CgTag objTag, Dictionary<string, CgTagInfo> dctTagInfo)
        {
            CgTagInfo objInfo = null;
            lock (dctTagInfo)
                dctTagInfo.TryGetValue(objTag.TagPath, out objInfo);
            // This is null when the tag path was never added.
            return objInfo;
        }
    }
}

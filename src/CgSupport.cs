using System.Collections.Generic;
using BLCg;

namespace ElectionsPlayer
{
    /// <summary>
    /// Writes the scene-data classes' values into the render engine's scene (BLCgSceneAutoData.SupportImpl).
    /// </summary>
    public abstract class CgSupport
    {
        /// <summary>
        /// Each setter addresses the scene tag by CgTag.Tag, the full tag name, and not by TagPath.
        /// </summary>
        public abstract void SetTagText(BLCgScene objScene, CgTag objTag, string strText);
        public abstract void SetTagVisible(BLCgScene objScene, CgTag objTag, bool bVisible);
        public abstract void SetTagGraphicsFile(BLCgScene objScene, CgTag objTag, string strFile);
        public abstract void SetTagPartyLogo(BLCgScene objScene, CgTag objTag, string strParty);
        public abstract void SetTagPartyColour(BLCgScene objScene, CgTag objTag, string strColour);
        public abstract void UpdateAutoDataList(BLCgSceneAutoData objSceneData, List<object> lstInfos);
    }

    /// <summary>
    /// CgSupport for the Chameleon (BLWeb) engine: a tag's value is its text, image file or colour.
    /// </summary>
    public class BLWebCgSupport : CgSupport
    {
        public override void SetTagText(BLCgScene objScene, CgTag objTag, string strText)
        {
            objScene.SetTagText(objTag.Tag, strText);
        }

        public override void SetTagVisible(BLCgScene objScene, CgTag objTag, bool bVisible)
        {
            objScene.SetTagVisible(objTag.Tag, bVisible);
        }

        public override void SetTagGraphicsFile(BLCgScene objScene, CgTag objTag, string strFile)
        {
            objScene.SetTagText(objTag.Tag, strFile);
        }

        public override void SetTagPartyLogo(BLCgScene objScene, CgTag objTag, string strParty)
        {
            // A null or empty party code writes an empty file name and skips the logo lookup; any
            // other code is turned into its logo file first.
            string strFile = string.IsNullOrEmpty(strParty) ? "" : BLCgSceneAutoData.GetLogoFileFromCode(strParty);
            SetTagGraphicsFile(objScene, objTag, strFile);
        }

        public override void SetTagPartyColour(BLCgScene objScene, CgTag objTag, string strColour)
        {
            objScene.SetTagText(objTag.Tag, strColour);
        }

        /// <summary>
        /// Binds every tag of the scene that the scene-data class knows; for party scenes also keeps the
        /// highest party tag index (the page size) by project and scene.
        /// </summary>
        public override void UpdateAutoDataList(BLCgSceneAutoData objSceneData, List<object> lstInfos)
        {
            BLCgScene objScene = objSceneData.Scene;
            // A scene-data object with no scene binds nothing and records no party index.
            if (objScene == null)
                return;

            for (int n = 0; n < objScene.TagCount; n++)
                objSceneData.AddTagToDictionary(objScene.GetTagObject(objScene.Tags[n].Name));

            if (objSceneData is BLCgSceneParty)
            {
                // This stays -1 when no bound tag has a party sub-class, and -1 is still recorded
                // for the scene.
                int nMaxIndex = -1;
                foreach (CgTag objTag in objSceneData.TagsList)
                {
                    // Index is 0-based, so the recorded value is one less than the highest slot:
                    // tags ^choice1 to ^choice6 with a party sub-class record 5.
                    if (objTag.RefTag.SubClass.StartsWith("party") && objTag.Index > nMaxIndex)
                        nMaxIndex = objTag.Index;
                }
                BLCgSceneAutoData.AddMaxPartyTagIndex(objScene.Project, objScene.Name, nMaxIndex);
            }
        }
    }
}

/*
 * Wraps a TagData object with a name and an enabled flag. The type and value properties read and
 * write straight through to that TagData, so a change made through either one is seen by both.
 */
using System;
using Newtonsoft.Json.Linq;
using Chameleon.API;

namespace ElectionsPlayer
{
	public class BLWebTag
	{
		private TagData	m_objTagData = new TagData();
		
		public BLWebTag(string name, TagType type)
		{
			Name = name;
			DataType = type;
			Enabled = true;
		}
		public BLWebTag(string name, TagType type, string value)
		{
			Name = name;
			DataType = type;
			Value = value;
			Enabled = true;
		}
		public BLWebTag(string name, string type, string value)
		{
			Name = name;
			// "Quad" in any casing maps to an image tag; every other type string becomes text.
			if (type.Equals("Quad", StringComparison.OrdinalIgnoreCase))
				DataType = TagType.Image;
			else
				DataType = TagType.Text;
			Value = value;
			Enabled = true;
		}
		/// <summary>
		/// The copy gets its own TagData with the same type and value, so later edits to one tag do
		/// not affect the other.
		/// </summary>
		public BLWebTag(BLWebTag objTag)
		{
			Name = objTag.Name;
			DataType = objTag.DataType;
			Value = objTag.Value;
			Enabled = objTag.Enabled;
		}

		public TagType DataType
		{
			get { return m_objTagData.Type; }
			set { m_objTagData.Type = value; }
		}
		public TagData TagData
		{
			get { return m_objTagData; }
		}
		public string Name { get; private set; }
		public bool Enabled { get; set; }
		public string Value
		{
			get { return m_objTagData.Value; }
			set { m_objTagData.Value = value; }
		}
	}
}

// Stand-in for the Chameleon render engine's API (Chameleon.API): a scene tag's type and value, a project's template file.
namespace Chameleon.API
{
	public enum TagType
	{
		Text,
		Image
	}

	public class TagData
	{
		public TagType Type { get; set; }
		public string Value { get; set; }
	}

	public class TemplateFile
	{
	}
}

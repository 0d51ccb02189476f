// Stands in for Antlr.StringTemplate, the C# port of StringTemplate 3.0, which no registry serves: only what
// Callalin.WPFGraph calls, handed on to Domemtech.StringTemplate4, which reads StringTemplate 3's group text.
using System;
using System.IO;
using Antlr.StringTemplate.Language;
using Antlr4.StringTemplate;

namespace Antlr.StringTemplate
{
	public class StringTemplateGroup
	{
		private readonly TemplateGroup group;

		public StringTemplateGroup(TextReader Reader, Type Lexer)
		{
			group = new TemplateGroupString("templates", Reader.ReadToEnd(), DefaultTemplateLexer.Delimiter, DefaultTemplateLexer.Delimiter);
		}

		public StringTemplate GetInstanceOf(string Name)
		{
			return new StringTemplate(group.GetInstanceOf(Name));
		}
	}

	public class StringTemplate
	{
		private readonly Template template;

		internal StringTemplate(Template Template)
		{
			template = Template;
		}

		public void SetAttribute(string Name, object Value)
		{
			template.Add(Name, Value);
		}

		public override string ToString()
		{
			return template.Render();
		}
	}
}

namespace Antlr.StringTemplate.Language
{
	// The lexer of templates whose expressions stand between $ and $.
	public class DefaultTemplateLexer
	{
		internal const char Delimiter = '$';
	}
}

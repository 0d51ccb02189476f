/*
 * Checks that values set through one Configuration are read back by a new one, and that keys never
 * set read as empty.
 */
using System;
using System.IO;
using Xunit;

public class ConfigurationTests
{
	[Fact]
	public void ValueSetIsReadByTheNextConfiguration()
	{
		// Mono's application-data folder, pointed away from the user's own settings
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
		var first = new Callalin.Configuration.Configuration();
		Assert.Equal("", first["mx"]);
		// This value holds '=', to check that loading splits a line at the first '=' only.
		first["mx"] = "/grammars/a=b.mx";
		first["instance"] = "doc.txt";
		var next = new Callalin.Configuration.Configuration();
		Assert.Equal("/grammars/a=b.mx", next["mx"]);
		Assert.Equal("doc.txt", next["instance"]);
		Assert.Equal("", next["mg"]);
	}
}

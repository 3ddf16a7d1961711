using System;
using System.IO;
using Belriren;
using Xunit;

namespace Plantis.Tests
{
	public class ZakladTesty
	{
		[Fact]
		public void J1_StartZalozi_databazi_a_ukaze_terminal_a_misto()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				Assert.True(File.Exists(Path.Combine(Aplikace.ExeAdresar, Config.DatabaseFileName)));
				Assert.Equal("Plant-IS (1)", a.V(() => a.Hlavni.Text));
			}
		}
	}
}

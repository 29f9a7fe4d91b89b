/*
 * Checks Program.CriarJanela, which turns a window name followed by NAME=value fields into a form,
 * sets the matching static fields of Program, and returns null when the name or any field is
 * unknown.
 */
using System.Windows.Forms;
using Xunit;

namespace AssinaXML.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartCreatesTheNamedWindowWithItsFieldsSet()
        {
            string pasta = Ambiente.Pasta;
            Form form = Program.CriarJanela(new[] { "GoProtocolo", "CHAVEDEACCESSO=35200000000000000000550010000000011000000010", "AMBIENTENFE=1" });
            Assert.IsType<GoProtocolo>(form);
            Assert.Equal("35200000000000000000550010000000011000000010", Program.CHAVEDEACCESSO);
            Assert.Equal(1, Program.AMBIENTENFE);
            Program.AMBIENTENFE = 2;
            Form sat = Program.CriarJanela(new[] { "DarumaFramework_Delphi_SAT" });
            Assert.Equal("DarumaFramework_Delphi_SAT", sat.GetType().Name);
        }

        [Fact]
        public void StartRefusesAnUnknownWindowOrField()
        {
            Assert.Null(Program.CriarJanela(new string[0]));
            Assert.Null(Program.CriarJanela(new[] { "JanelaQueNaoExiste" }));
            // A type that exists but is not a window is refused too.
            Assert.Null(Program.CriarJanela(new[] { "Program" }));
            Assert.Null(Program.CriarJanela(new[] { "GoStatus", "NAOEXISTE=1" }));
        }
    }
}

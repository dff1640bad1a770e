/*
 * xUnit checks on steps of the processing chain, built on the Outils base helpers that write
 * records and files under App and collect shown messages and opened files. They cover
 * CreaFicEpur's blocking and non-blocking results, when LogClick opens a log or refuses, how the
 * export name is trimmed, and the datim signature file. Each test that touches the work folder
 * calls CreationRepertoiresTravail first.
 */
using System.IO;
using Etapes;
using HAD;
using Xunit;

namespace paprica.Tests
{
    /// <summary>Les fautes mendées sur le chemin du traitement.</summary>
    public class CorrectionsTests : Outils
    {
        [Fact]
        public void CreaFicEpurArreteSurUnEnregistrementBloquantSinonCompteLesNonBloquants()
        {
            Traitement t = new Traitement();
            t.CreationRepertoiresTravail();

            // S2's date has seven digits instead of eight, and the test expects this to make the
            // whole file blocking (-1).
            Assert.Equal(-1, t.CreaFicEpur(Ecrit("bloquant.txt", Rpss("S1", "15012015", "01"), Rpss("S2", "1501201", "01")), "750000001", true, false, 3, 2015));
            // With period 3 of 2015, the May date of S2 falls outside the period, and it is
            // counted as one non-blocking record.
            Assert.Equal(1, t.CreaFicEpur(Ecrit("sain.txt", Rpss("S1", "15012015", "01"), Rpss("S2", "15052015", "01")), "750000001", true, false, 3, 2015));
            // Exactly the two lines of the second call are expected, out-of-period line included,
            // so that call rewrote the file rather than appending to it.
            Assert.Equal(2, File.ReadAllLines(Path.Combine(App, "wks", "fic_entree.bis.txt")).Length);
        }

        [Fact]
        public void LeJournalDesLignesEnErreurSAfficheUneFoisEtLesAutresAttendentUnTraitement()
        {
            Traitement t = new Traitement();
            t.CreationRepertoiresTravail();
            t.iniPaprica("rpss.txt", App + @"\wks\fic_entree.srt", 1, "750000001.2015.3");
            // An empty log file is created so that there is something to open.
            File.WriteAllText(Path.Combine(App, "wks", "LignefichierErr.log.txt"), "");

            // With no run started, FicDiff opens nothing and gives exactly one message.
            Routines.LogClick("FicDiff", false);
            Assert.StartsWith("Aucun traitement lancé", Assert.Single(Messages));

            // The error-line log opens whether or not a run was started, and adds no message, so
            // the single message from before is still the only one.
            Routines.LogClick("FicLigErrLog", false);
            Routines.LogClick("FicLigErrLog", true);
            Assert.Single(Messages);
            Assert.Equal(new[] { App + "/wks/LignefichierErr.log.txt", App + "/wks/LignefichierErr.log.txt" }, Ouverts(2));
        }

        [Fact]
        public void LeNomDExportEstFinessAnneePeriode()
        {
            Export.Exportation export = new Export.Exportation();
            // MajParam keeps the first three dot-separated fields and drops the fourth.
            export.MajParam("750000001.2015.3.20150401120000");
            Assert.Equal("750000001.2015.3", export.sNomExp);
        }

        [Fact]
        public void LeFichierDeSignatureDatimEstCeluiQueLaSignatureEcrit()
        {
            new Traitement().CreationRepertoiresTravail();
            string sauvegardes = App + @"\wks\signature\";
            Directory.CreateDirectory(sauvegardes);
            File.WriteAllText(sauvegardes + "e.txt", "e");
            // The signature is built from the one file in the save folder and an empty second
            // list.
            Assert.True(Sauvegarde.CreeFichierSignatureDatim(Directory.GetFiles(sauvegardes), new string[0]));
            Assert.Equal(Traitement.signatureDatim, File.ReadAllLines(new Sauvegarde().sFicSIGDATIM)[0]);
        }
    }
}

/*
 * Drives the main window through its controls as a user would, then checks the files, archives and
 * messages that a run leaves under App. Each test writes its input files with Ecrit and types
 * their paths into the text boxes through Lance. Some tests then export or click menu entries by
 * position. The constructor empties the sauvegarde folder and shows the form, and Dispose closes
 * the form before the base cleanup, so every test starts with no earlier backups. Assertions
 * compare the Messages and Ouverts lists with what each action should report.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Constantes;
using HAD;
using Xunit;

namespace paprica.Tests
{
    /// <summary>La fenêtre principale, menée comme par un utilisateur.</summary>
    public class PrincipalTests : Outils
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own window.
        /// </summary>
        private readonly Principal principal = new Principal();

        public PrincipalTests()
        {
            // Deux traitements dans la même seconde donneraient le même nom de sauvegarde
            if (Directory.Exists(Path.Combine(App, "sauvegarde")))
                foreach (string ancienne in Directory.GetFiles(Path.Combine(App, "sauvegarde")))
                    File.Delete(ancienne);
            principal.Show();
        }

        /// <summary>
        /// Closes the window first, then lets the base class run its own cleanup.
        /// </summary>
        public override void Dispose()
        {
            principal.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Every box is set, empty ones included, so each call fully replaces the previous inputs.
        /// Year 2015 with period index 2 gives the .2015.3 suffix expected in output names.
        /// PerformClick runs the Lancer handler before returning, so results can be checked right
        /// after.
        /// </summary>
        private void Lance(string rpss, string ano = "", string hosp = "", string med = "", bool oqn = false)
        {
            Controle<TextBox>(principal, "txtRPSS").Text = rpss;
            Controle<TextBox>(principal, "txtAno").Text = ano;
            Controle<TextBox>(principal, "txtHosp").Text = hosp;
            Controle<TextBox>(principal, "txtMed").Text = med;
            Controle<TextBox>(principal, "txtAnnee").Text = "2015";
            Controle<ComboBox>(principal, "cbPeriode").SelectedIndex = 2;
            Controle<RadioButton>(principal, oqn ? "rbOQN" : "rbDGF").Checked = true;
            Controle<Button>(principal, "btnLancer").PerformClick();
        }

        /// <summary>
        /// An empty folder or the installation folder is refused with a message instead of copying.
        /// </summary>
        private void Exporte(string repertoire)
        {
            Controle<TextBox>(principal, "txtExport").Text = repertoire;
            Controle<Button>(principal, "btnExporter").PerformClick();
        }

        /// <summary>
        /// Five records, two of them for S1 on the same date with a different last field; the OQN
        /// test keeps only the first four.
        /// </summary>
        private static readonly string[] Sejours = { Rpss("S2", "20022015", "01"), Rpss("S1", "15012015", "02"), Rpss("S1", "15012015", "01"), Rpss("S3", "10032015", "01"), Rpss("S4", "15052015", "01") };

        /// <summary>
        /// Three anonymisation lines, no hosp file, and two medication lines: one for S1, and one
        /// for S9, which no record in Sejours has.
        /// </summary>
        private void LanceDgf()
        {
            Lance(Ecrit("rpss.txt", Sejours), Ecrit("ano.txt", AnoHosp("P1", "S1"), AnoHosp("P2", "S2"), AnoHosp("P3", "S3")), "",
                Ecrit("med.txt", "750000001" + "S1".PadRight(20) + "15012015" + "3400930000001" + "2".PadLeft(10), "750000001" + "S9".PadRight(20) + "15012015" + "3400930000001" + "1".PadLeft(10)));
        }

        /// <summary>
        /// The name array is built before the using block closes the archive.
        /// </summary>
        private static string[] Contenu(string zip)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
                return archive.Entries.Select(e => e.Name).ToArray();
        }

        [Fact]
        public void UnTraitementDgfAvecMedicamentsProduitRapssAnoExportSauvegardesEtSignature()
        {
            LanceDgf();

            const string nom = "750000001.2015.3";
            Assert.Equal(new[] { "Le traitement " + nom + " est terminé" }, Messages);
            // Five input records end up as four rapss lines.
            Assert.Equal(4, File.ReadAllLines(Path.Combine(App, "rapss", nom + ".rapss")).Length);
            Assert.Equal(3, File.ReadAllLines(Path.Combine(App, "rapss", nom + ".ano")).Length);
            // The S9 line is dropped and the S1 line is kept with S1 replaced by 00001.
            Assert.Equal("750000001" + "00001".PadRight(20) + "15012015" + "3400930000001" + "2".PadLeft(10), File.ReadAllLines(Path.Combine(App, "wks", nom + ".med")).Single());

            string export = Path.Combine(App, "export", nom + ".ano_rapss.zip");
            // Sorted because only the set of entries matters, not their order.
            Assert.Equal(new[] { "data.zip", "manifeste.mnf" }, Contenu(export).OrderBy(n => n));
            using (ZipArchive archive = ZipFile.OpenRead(export))
            {
                string manifeste = new StreamReader(archive.GetEntry("manifeste.mnf").Open()).ReadToEnd();
                Assert.Contains("Statut=dgf", manifeste);
                Assert.Contains("SignatureApplicationGeneratrice=" + Etapes.Traitement.CalculSignature(App), manifeste);
                // Also checks the format of the signature, eight uppercase hex digits, regardless
                // of its computed value.
                Assert.Matches("SignatureApplicationGeneratrice=[0-9A-F]{8}", manifeste);
                // data.zip is nested and is read straight from its entry stream without extracting
                // it.
                using (ZipArchive donnees = new ZipArchive(archive.GetEntry("data.zip").Open()))
                    Assert.Equal(new[] { nom + ".ano", nom + ".ctl", nom + ".med", nom + ".rapss", "sgndatim.ver" }, donnees.Entries.Select(e => e.Name).OrderBy(n => n));
            }

            // Backup names contain a part matched by the wildcard, so Single relies on the
            // constructor having emptied the folder.
            Assert.Equal(new[] { "ano.txt", "med.txt", "rpss.txt" }, Contenu(Directory.GetFiles(Path.Combine(App, "sauvegarde"), nom + ".*.in.zip").Single()).OrderBy(n => n));
            Assert.Contains(nom + ".rapss", Contenu(Directory.GetFiles(Path.Combine(App, "sauvegarde"), nom + ".*.out.zip").Single()));
            Assert.Equal(new[] { Etapes.Traitement.signatureDatim, Routines.CalcCtlCNAM() }, File.ReadAllLines(Path.Combine(App, "wks", "sgndatim.ver")));
        }

        [Fact]
        public void UnTraitementOqnAvecHospPmsiSauvegardeLeFichierHosp()
        {
            Lance(Ecrit("rpss.txt", Sejours.Take(4).ToArray()), Ecrit("ano.txt", AnoHosp("P1", "A1"), AnoHosp("P2", "A2")),
                Ecrit("hosp.txt", "A1".PadRight(20) + "S1".PadRight(20), "A2".PadRight(20) + "S3".PadRight(20)), "", true);

            const string nom = "920000002.2015.3";
            Assert.Equal(new[] { "Le traitement " + nom + " est terminé" }, Messages);
            Assert.Equal(2, File.ReadAllLines(Path.Combine(App, "rapss", nom + ".ano")).Length);
            // With a hosp file and no med file, the input backup holds hosp.txt next to ano.txt
            // and rpss.txt.
            Assert.Equal(new[] { "ano.txt", "hosp.txt", "rpss.txt" }, Contenu(Directory.GetFiles(Path.Combine(App, "sauvegarde"), "*.in.zip").Single()).OrderBy(n => n));
            using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(App, "export", nom + ".ano_rapss.zip")))
                Assert.Contains("Statut=oqn", new StreamReader(archive.GetEntry("manifeste.mnf").Open()).ReadToEnd());
        }

        [Fact]
        public void LeTraitementSArreteEtDitPourquoi()
        {
            // Four refused runs, one message each: no RPSS path, wrong format, bad FINESS, then a
            // blocking record.
            Lance("");
            Lance(Ecrit("format.txt", Rpss("S1", "15012015", "01", format: "H99")));
            Lance(Ecrit("finess.txt", Rpss("S1", "15012015", "01", finess: "7500A0001")));
            Lance(Ecrit("bloquant.txt", Rpss("S1", "15012015", "01"), Rpss("S2", "32012015", "01")));

            Assert.Equal(4, Messages.Count);
            Assert.Equal(Constantes.Messages.Etapes.renseignerFichierRPSS, Messages[0]);
            Assert.StartsWith("Le format du fichier RPSS n'est pas accepté", Messages[1]);
            Assert.Equal("Le numéro FINESS du fichier RPSS n'est pas valide", Messages[2]);
            Assert.StartsWith("Le fichier RPSS contient des enregistrements bloquants", Messages[3]);
            // No sort file is left in wks after the refused runs.
            Assert.False(File.Exists(Path.Combine(App, "wks", "fic_entree.srt")));

            principal.Menu.MenuItems[0].MenuItems[7].PerformClick();
            string journal = Ouverts(1).Single();
            Assert.Equal(Path.Combine(App, "wks", "LignefichierErr.log.txt"), journal);
            Assert.Contains("Ligne 2 : date d'entrée 32012015 invalide", Lire(journal));
        }

        [Fact]
        public void ExporterCopieLArchiveHorsDuDossierDInstallation()
        {
            LanceDgf();
            // Only the export messages are checked, so the message from the run is cleared.
            Messages.Clear();
            string sortie = Directory.CreateDirectory(Path.Combine(Entrees, "sortie")).FullName;

            Exporte("");
            Exporte(App);
            Exporte(sortie);

            Assert.Equal(new[] { "Veuillez renseigner le répertoire d'export", Constantes.Messages.Alertes.notInInstallDirectory, "Le fichier d'export a été copié dans " + sortie }, Messages);
            // Of the three calls, only the last copies anything, and only the archive.
            Assert.Equal(new[] { "750000001.2015.3.ano_rapss.zip" }, Directory.GetFiles(sortie).Select(Path.GetFileName));
        }

        [Fact]
        public void LeMenuAideOuvreLeManuelEtAPropos()
        {
            Form ouverte = null;
            // Keeps the form that the About entry shows, for the type check below.
            Examine = f => ouverte = f;

            // The first entry of the second menu opens the manual, the second opens the About
            // form.
            principal.Menu.MenuItems[1].MenuItems[0].PerformClick();
            principal.Menu.MenuItems[1].MenuItems[1].PerformClick();

            Assert.Equal(Path.Combine(App, "doc", "paprica.pdf"), Ouverts(1).Single());
            Assert.IsType<Apropos>(ouverte);
            // Neither menu entry reports a message.
            Assert.Empty(Messages);
        }
    }
}

/*
 * Checks the native-backed steps on fixed-width records built by the Rpss and AnoHosp helpers.
 * They cover the FINESS written to and read back from paprica.ini, sorting of the RPSS file,
 * removal of ANO-HOSP duplicates, RAPSS generation, and the chaining of anonymous keys to stays.
 * PrepareRapss gives the last two tests a shared setup: a sorted file of three stays, iniPaprica,
 * then AppelPAPRICA.
 */
using System.IO;
using System.Linq;
using Etapes;
using HAD;
using Xunit;

namespace paprica.Tests
{
    /// <summary>Les étapes du traitement qui passent par kernel32, trific, librapss, etape1 et etape2.</summary>
    public class NatifsTests : Outils
    {
        /// <summary>
        /// The run name in the form FINESS.year.period, as btnLancer_Click builds it.
        /// </summary>
        private const string Nom = "750000001.2015.3";

        [Fact]
        public void LeFinessDuRpssEstEcritDansLIniPuisRelu()
        {
            // Without paprica.ini, reading the FINESS gives null.
            File.Delete(Path.Combine(App, "paprica.ini"));
            Assert.Null(Routines.RecuperationFinessDansFichierIni(App));

            string rpss = Ecrit("rpss.txt", Rpss("S1", "15012015", "01"));
            Traitement t = new Traitement();
            Assert.True(t.RechercheFinessFichierRPSS(rpss, true, false));
            Assert.Equal("750000001", Routines.RecuperationFinessDansFichierIni(App));
            // The same RPSS gives a different FINESS with OQN than with DGF, and each call
            // rewrites the ini.
            Assert.True(t.RechercheFinessFichierRPSS(rpss, false, true));
            Assert.Equal("920000002", Routines.RecuperationFinessDansFichierIni(App));
        }

        [Fact]
        public void LeFichierRpssEstTrieSurSejourSequenceEtSousSequence()
        {
            Traitement t = new Traitement();
            t.CreationRepertoiresTravail();
            // Input lines are out of order. The expected order is 3, 1, 2, 0 (A/001, A/002, B/01,
            // B/02), so lines sort by stay, then sequence, then sub-sequence.
            string[] lignes = { Rpss("B", "15012015", "02"), Rpss("A", "15012015", "01", "002"), Rpss("B", "15012015", "01"), Rpss("A", "15012015", "01", "001") };
            File.WriteAllLines(Path.Combine(App, "wks", "fic_entree.bis.txt"), lignes);

            Assert.Equal(App + @"\wks\fic_entree.srt", t.CreaFicTriEntree());
            Assert.Equal(new[] { lignes[3], lignes[1], lignes[2], lignes[0] }, File.ReadAllLines(Path.Combine(App, "wks", "fic_entree.srt")));
        }

        [Fact]
        public void TriAnoHospOteLesDoublonsDeLignepuisDeCle()
        {
            Traitement t = new Traitement();
            t.CreationRepertoiresTravail();
            // Of the four lines, one is an exact duplicate of P1/A1, and P3/A1 reuses key A1. Only
            // P1/A1 and P2/A2 remain, in sorted order.
            t.g_Ano = Ecrit("ano.txt", AnoHosp("P2", "A2"), AnoHosp("P1", "A1"), AnoHosp("P1", "A1"), AnoHosp("P3", "A1"));

            Assert.True(t.TriAnoHosp(App + @"\wks"));
            Assert.Equal(new[] { AnoHosp("P1", "A1"), AnoHosp("P2", "A2") }, File.ReadAllLines(Path.Combine(App, "wks", "anohosp1.srt")));
        }

        /// <summary>
        /// Overwrites columns 41 to 60, the stay field, with the number padded to 20 characters;
        /// for example, "00001" is followed by 15 spaces. The line must be at least 61 characters
        /// long.
        /// </summary>
        private static string Numerote(string ligne, string numero)
        {
            return ligne.Substring(0, 41) + numero.PadRight(20) + ligne.Substring(61);
        }

        // Fichier trié de trois séjours dont S2 hors de la période (janvier à mars 2015), puis iniPaprica et AppelPAPRICA
        private Traitement PrepareRapss(string[] lignes)
        {
            Traitement t = new Traitement();
            t.CreationRepertoiresTravail();
            t.SuppressionFichiersTraitementPrecedent();
            string tri = App + @"\wks\fic_entree.srt";
            File.WriteAllLines(tri, lignes);
            t.iniPaprica(Ecrit("rpss.txt", lignes), tri, 2, Nom);
            // Passing 2 with "2015" selects the third period, January to March, since AppelPAPRICA
            // takes a zero-based period.
            Assert.True(t.AppelPAPRICA(tri, 2, "2015"));
            return t;
        }

        /// <summary>
        /// S1 has two sequences, S2 is dated in May (outside the period), and S3 is in March.
        /// </summary>
        private static readonly string[] Sejours = { Rpss("S1", "15012015", "01"), Rpss("S1", "15012015", "02"), Rpss("S2", "15052015", "01"), Rpss("S3", "10032015", "01") };

        [Fact]
        public void LeRapssGardeLesLignesDeLaPeriodeAvecLeurNumeroDOrdre()
        {
            PrepareRapss(Sejours);

            // S2 is dropped from the RAPSS but still uses up number 00002. Both S1 lines get 00001
            // and S3 gets 00003.
            Assert.Equal(new[] { Numerote(Sejours[0], "00001"), Numerote(Sejours[1], "00001"), Numerote(Sejours[3], "00003") },
                File.ReadAllLines(Path.Combine(App, "rapss", Nom + ".rapss")));
            // The stay-to-number table lists all three stays, S2 included.
            Assert.Equal(new[] { "S1".PadRight(20) + "00001", "S2".PadRight(20) + "00002", "S3".PadRight(20) + "00003" },
                File.ReadAllLines(Path.Combine(App, "fichComp", "noSejourNoSeq.txt")));
            // The sorted SRPSSA file has the stay in columns 0 to 19 and its number in columns 28
            // to 32.
            Assert.Equal(new[] { "S1".PadRight(20) + "00001", "S2".PadRight(20) + "00002", "S3".PadRight(20) + "00003" },
                File.ReadAllLines(Path.Combine(App, "wks", "SRPSSA.$$$.srt")).Select(l => l.Substring(0, 20) + l.Substring(28, 5)));
            // The out-of-period date of S2 is reported as a non-blocking error.
            Assert.Contains("15052015", Lire(Path.Combine(App, "log", Nom + ".err.non.bloq.txt")));
        }

        [Fact]
        public void LeChainageDonneUneCleParSejourEtSignaleUnSejourDonneADeuxPatients()
        {
            Traitement t = PrepareRapss(Sejours);
            t.g_Ano = Ecrit("ano.txt", AnoHosp("P1", "A1"), AnoHosp("P2", "A2"), AnoHosp("P3", "A3"));
            // Keys A2 and A3 both point to stay S3, so S3 is claimed for two patients.
            t.g_Hosp = Ecrit("hosp.txt", "A1".PadRight(20) + "S1".PadRight(20), "A2".PadRight(20) + "S3".PadRight(20), "A3".PadRight(20) + "S3".PadRight(20));

            Assert.True(t.CreaAnoPmsi());
            Assert.True(t.CreaRhaChain(Nom));
            t.AppelSauvegarde();

            // There is one .ano line per RAPSS stay: FINESS, stay number, "00000", patient padded
            // to 17 characters, then the date. S3 goes to P2, and the rival claim by P3 appears in
            // the chaining error log.
            Assert.Equal(new[] { "750000001" + "00001" + "00000" + "P1".PadRight(17) + "15012015", "750000001" + "00003" + "00000" + "P2".PadRight(17) + "10032015" },
                File.ReadAllLines(Path.Combine(App, "rapss", Nom + ".ano")));
            Assert.Contains("00000" + "P3".PadRight(17) + "S3".PadRight(20), Lire(Path.Combine(App, "log", Nom + ".chainage.err.txt")));
        }
    }
}

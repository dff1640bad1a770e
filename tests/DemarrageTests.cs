/*
 * Start-up checks: the About dialog reads its product label and link targets from configuration,
 * and Sauvegarde zips an input and an output folder. It also fails with a single message when a
 * folder is missing. Form contents are read through the Examine callback using Controle lookups by
 * control name.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using HAD;
using Xunit;

namespace paprica.Tests
{
    public class DemarrageTests : Outils
    {
        [Fact]
        public void AproposAfficheLaVersionDuCfgEtLesLiensDuXml()
        {
            string produit = null, support = null, site = null, info = null;
            // Values are copied into locals inside the callback and asserted only after ShowDialog
            // returns.
            Examine = f =>
            {
                produit = Controle<Label>(f, "lblProduct").Text;
                support = (string)Controle<LinkLabel>(f, "lkSupport").Links[0].LinkData;
                site = (string)Controle<LinkLabel>(f, "lkSite").Links[0].LinkData;
                info = (string)Controle<LinkLabel>(f, "lkDemo").Links[0].LinkData;
            };
            using (Apropos apropos = new Apropos())
                apropos.ShowDialog();

            // The product label must end with the version number.
            Assert.EndsWith(" V1.0.0.0", produit);
            Assert.Equal("mailto:support@example.org", support);
            Assert.Equal("https://www.example.org/pmsi", site);
            Assert.Equal("https://www.example.org/had", info);
        }

        [Fact]
        public void SauvegardeZippeEntreesEtSortiesEtRefuseUnDossierAbsent()
        {
            string entrees = Directory.CreateDirectory(Path.Combine(Entrees, "in")).FullName;
            string sorties = Directory.CreateDirectory(Path.Combine(Entrees, "out")).FullName;
            File.WriteAllText(Path.Combine(entrees, "rpss.txt"), "e");
            File.WriteAllText(Path.Combine(sorties, "x.rapss"), "s");

            // Each zip holds only its own folder's file, stored under its bare name.
            Assert.True(Sauvegarde.CreeZipSauvegardeInOut(entrees, sorties, Entrees, "t.in.zip", "t.out.zip"));
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(Entrees, "t.in.zip")))
                Assert.Equal(new[] { "rpss.txt" }, zip.Entries.Select(e => e.Name));
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(Entrees, "t.out.zip")))
                Assert.Equal(new[] { "x.rapss" }, zip.Entries.Select(e => e.Name));

            // A missing input folder makes the whole call return false and shows exactly one
            // message.
            Assert.False(Sauvegarde.CreeZipSauvegardeInOut(Path.Combine(Entrees, "absent"), sorties, Entrees, "u.in.zip", "u.out.zip"));
            Assert.StartsWith("La sauvegarde n'a pas pu être effectuée", Assert.Single(Messages));
        }
    }
}

// Remplaçant de la bibliothèque zip : archive les fichiers d'un dossier.
using System.IO.Compression;

namespace commun
{
    public class QUATEVIAZipLib64
    {
        /// <summary>
        /// Crée l'archive zip du dossier ; lève une exception en cas d'erreur (dossier absent, archive existante).
        /// </summary>
        public static void ArchiverDossier(string dossier, string fichierZip)
        {
            ZipFile.CreateFromDirectory(dossier, fichierZip);
        }
    }
}

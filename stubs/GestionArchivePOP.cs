// Remplaçant de GestionArchivePOP.dll : archive d'export (données zippées et manifeste).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace GestionArchivePop
{
    public class ePOPArchive
    {
        private List<string> fichiers = new List<string>();

        public string Finess { get; set; }
        public string Annee { get; set; }
        public string Periode { get; set; }
        public string ArchiveFilePath { get; set; }
        public string ApplicationCible { get; set; }
        public string ChampPMSI { get; set; }
        public string Statut { get; set; }
        public string TypeArchive { get; set; }
        public string ApplicationGeneratrice { get; set; }
        public string SignatureApplicationGeneratrice { get; set; }
        public string NbPartiesArchive { get; set; }
        public string NumeroArchive { get; set; }
        public string DatafileName { get; set; }
        public string ArchiveID { get; set; }

        public void ajoutFichier(string fichier)
        {
            fichiers.Add(fichier);
        }

        /// <summary>
        /// Écrit ArchiveFilePath : un zip qui contient DatafileName (le zip des fichiers ajoutés) et le manifeste
        /// des propriétés ; faux si un fichier ajouté est absent.
        /// </summary>
        public bool construitArchive()
        {
            foreach (string fichier in fichiers)
                if (!File.Exists(fichier))
                    return false;

            using (ZipArchive archive = ZipFile.Open(ArchiveFilePath, ZipArchiveMode.Create))
            {
                using (Stream flux = archive.CreateEntry(DatafileName).Open())
                using (ZipArchive donnees = new ZipArchive(flux, ZipArchiveMode.Create))
                    foreach (string fichier in fichiers)
                        donnees.CreateEntryFromFile(fichier, Path.GetFileName(fichier));

                using (StreamWriter manifeste = new StreamWriter(archive.CreateEntry("manifeste.mnf").Open()))
                    foreach (System.Reflection.PropertyInfo propriete in GetType().GetProperties())
                        manifeste.WriteLine(propriete.Name + "=" + propriete.GetValue(this, null));
            }
            return true;
        }
    }
}

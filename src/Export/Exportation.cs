using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

namespace Export
{
    /// <summary>
    /// Holds a single archive for its whole lifetime, so added files and field values carry over
    /// between exports.
    /// </summary>
    public class Exportation : commun.QUATEVIAZipLib64
    {

        GestionArchivePop.ePOPArchive archive;
        string SgnApp = string.Empty;

        string SgnDAT = string.Empty;
        string[] Param = { string.Empty, string.Empty, string.Empty };
        string NomExp = string.Empty;

        public Exportation()
        {
            archive = new GestionArchivePop.ePOPArchive();
        }

        /// <summary>
        /// Renvoie le n° finess
        /// </summary>
        private string sFiness
        {
            get { return Param[0]; }
        }

        /// <summary>
        /// Renvoie l'année
        /// </summary>
        private string sAnnee
        {
            get { return Param[1]; }
        }

        /// <summary>
        /// Renvoie la période
        /// </summary>
        private string sPeriode
        {
            get { return Param[2]; }
        }


        /// <summary>
        /// Renvoie le nom de l'export
        /// </summary>
        public string sNomExp
        {
            get { return NomExp; }
        }

        /// <summary>
        /// Renvoi ou force la signature de l'application
        /// </summary>
        public string sSgnAppli
        {
            get { return SgnApp; }
            set { SgnApp = value; }
        }


        /// <summary>
        /// Renvoie ou force la signature des données IM
        /// </summary>
        public string sSgnDATIM
        {
            get { return SgnDAT; }
            set { SgnDAT = value; }
        }
        
        /// <summary>
        /// Mise à jour des Parametres
        /// </summary>
        /// <param name="sParametres"></param>
        public void MajParam(string sParametres)
        {
            // A null or empty string leaves Param and NomExp unchanged, so earlier values stay in
            // effect.
            if (sParametres != string.Empty && sParametres != null)
            {
                // Split keeps every dot-separated piece, so Param can hold fewer or more than
                // three entries; with fewer than three, reading sFiness, sAnnee or sPeriode throws
                // IndexOutOfRangeException.
                Param = sParametres.Split('.');
                NomExp = sFiness + "." + sAnnee + "." + sPeriode;
            }
        }

        /// <summary>
        /// Génération de l'ensemble des fichiers de l'archive
        /// </summary>
        public void GenereExport(string nomFichier, string statut, string signature)
        {                
            // construction du fichier archive zip ---------
            string RepExp = Application.StartupPath + "\\export\\";
            // For nomFichier "A.B.C" this gives "<StartupPath>\export\A.B.C.ano_rapss.zip".
            RepExp += nomFichier + ".ano_rapss.zip";
            // The earlier archive is deleted before the try, so an I/O error here is not caught by
            // the handler below.
            if (File.Exists(RepExp))
                File.Delete(RepExp);

            // Any exception while filling the archive fields or building it ends in a message box
            // instead of reaching the caller.
            try
            {
                // --- renseignement des variables issues du nom de l'archive
                string[] arch = nomFichier.Split('.');
                // nomFichier must hold at least three dot-separated parts (e.g. "F.Y.P"); with
                // fewer, the IndexOutOfRangeException is caught below and shown as an export
                // failure.
                archive.Finess = arch[0];
                archive.Annee = arch[1];
                archive.Periode = arch[2];
                archive.ArchiveFilePath = RepExp;
                archive.ApplicationCible = "mat2a";
                archive.ChampPMSI = "had";
                archive.Statut = statut;
                archive.TypeArchive = "ano-rapss";
                // --- renseignement des variables issues du generateur archive
                System.String Numversion;
                // Numversion is filled by the out parameter and forms the generator name, e.g.
                // "PAPRICA " followed by that version.
                HAD.Routines.RecupVersionCfg(out Numversion);
                archive.ApplicationGeneratrice = "PAPRICA " + Numversion;
                archive.SignatureApplicationGeneratrice = Etapes.Traitement.CalculSignature(Application.StartupPath);
                archive.NbPartiesArchive = "1";
                archive.NumeroArchive = "0";
                archive.DatafileName = "data.zip";
                archive.ArchiveID = signature;
                //
                if (!archive.construitArchive())
                    MessageBox.Show("La création de l'archive d'export n'a pas abouti", "Export - Génération du fichier", MessageBoxButtons.OK, MessageBoxIcon.Error);


            }
            catch (System.Exception e)
            {
                MessageBox.Show("La création de l'archive d'export n'a pas abouti : " + Environment.NewLine + e.Message, "Export - Génération du fichier", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Ajout d'un fichier
        /// </summary>
        /// <param name="sFichier"></param>
        public void AjoutExport(string sFichier)
        {
            // Files added here go to the same archive object that GenereExport fills and builds.
            archive.ajoutFichier(sFichier);
        }
    }
}

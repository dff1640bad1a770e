using System;

using System.Windows.Forms;
using Constantes;

using System.IO;
using System.Xml;
using System.Xml.XPath;
using Ini;

namespace HAD
{
    public class Routines
    {
        private static string _cheminApplication = string.Empty;

        public static string CheminApplication
        {
            get { return _cheminApplication; }
            set{ _cheminApplication=value;}
        } 

        #region NOUVELLES METHODES
        //   *************************** NOUVELLES METHODES *************************** 


        /// <summary>
        /// Récupère la version de l'application indiquée dans le fichier "paprica.cfg" ( contenu dans le dossier Sys)
        /// </summary>
        public static bool RecupVersionCfg(out string sVersion)
        {
            // Reads the version attribute of the first "paprica" element in the first *.cfg file
            // under the sys folder; if several such elements exist, the last one read wins.
            string sRep = System.Windows.Forms.Application.StartupPath;
            DirectoryInfo dirSys = new DirectoryInfo(sRep + @"\sys");

            // Set before any return so the out parameter is always assigned; it stays empty when
            // the folder or file is missing or the element has no version attribute.
            sVersion = "";

            if (dirSys.Exists)
            {
                // Only the first *.cfg file in the listing is read; the order in which files come
                // back is not something this code controls.
                FileInfo[] fic = dirSys.GetFiles("*.cfg");

                if (fic.Length == 0)
                    return false;
                else
                {
                    // The reader is closed on both paths, so a parse error returns false
                    // without keeping the file handle open.
                    XmlTextReader r = new XmlTextReader(fic[0].FullName);

                    try
                    {
                        while (r.Read())
                        {
                            if (r.Name == "paprica" && r.NodeType == XmlNodeType.Element)
                            {
                                sVersion = r.GetAttribute("version");
                            }
                        }
                        r.Close();
                        // Returns true even when no "paprica" element was found, so callers must
                        // also check sVersion for an empty string.
                        return true;
                    }
                    catch
                    {
                        r.Close();
                        return false;
                    }
                }
            }
            else
                return false;

        }

        /// <summary>
        /// Calcule un signature Datim sur l'application Paprica. Les fichiers suivants sont pris en compte :
        ///  - codegeog.tab
        ///  - diagctrl.tab
        ///  - hadghpec.tab
        ///  - reffghad.tab
        ///  - transint.tab
        ///  - transstd.tab
        ///  - librapss.dll (forme attendue : XXX.YY.dll, XXX correspondant au produit, YY à la version)
        /// </summary>
        /// <returns>signature calculée</returns>
        public static string CalcCtlCNAM()
        {
            // The array is sized to match the seven entries filled below; adding a table means
            // raising this size too.
            string[] nomFic = new string[7];

            int i = 0;
            string sRep = System.Windows.Forms.Application.StartupPath + "\\tables\\";
            // The order of these paths is kept as is because it is passed unchanged to the
            // signature calculation.
            nomFic[i++] = sRep + "codegeog.tab";
            nomFic[i++] = sRep + "diagctrl.tab";
            nomFic[i++] = sRep + "hadghpec.tab";
            nomFic[i++] = sRep + "reffghad.tab";
            nomFic[i++] = sRep + "transint.tab";
            nomFic[i++] = sRep + "transstd.tab";
            // Dans le fichier librapss.dll, le produit (LIBRAPSS) est obligatoire
            nomFic[i++] = System.Windows.Forms.Application.StartupPath + "\\librapss.dll";
            try
            {
                // Any failure in the signature calculation, such as a missing file, is rethrown
                // with a fixed prefix before the original message, and the original as inner
                // exception.
                return UtilPOP.ControlIntegrite.CalculVersion(nomFic);

            }
            catch (Exception e)
            {
                throw new Exception("Signature CNAM erronée" + Environment.NewLine + e.Message, e);
            }
            finally
            {
                nomFic = null;
            }
        }



        /// <summary>
        /// Récupère le dernier fichier d'entrée de paprica utilisé
        /// </summary>
        /// <returns>chemin du fichier en entrée</returns>
        public static string RecupNomFicTt()
        {
            // Returns whatever the processing step last stored, which may be empty or null if no
            // processing has run yet.
            return Etapes.Traitement.nomFicExport;
        }

        /// <summary>
        /// Affiche le manuel utilisateurs "paprica.pdf"
        /// </summary>
        public static void AfficheManuel()
        {
            string sDir = System.Windows.Forms.Application.StartupPath;
            Utilite.Util.Affiche(sDir + @"\doc\paprica.pdf");
        }


        /// <summary>
        /// Renvoie la date borne+1 ou borne-1
        /// </summary>
        /// <param name="sDate">Date initiale</param>
        /// <param name="bDeb">bornée de début</param>
        /// <param name="bFin">bornée de fin</param>
        /// <returns>date + ou - 1</returns>
        public static string RenvoiDateBornePlusOuMoinsUn(string sDate, bool bDeb, bool bFin)
        {
            // Expects sDate as DDMMYYYY, for example "31122023", read as day 31, month 12, year
            // 2023. Shorter or non-numeric text throws here.
            DateTime dt = new DateTime(Convert.ToInt32(sDate.Substring(4, 4)),
                                       Convert.ToInt32(sDate.Substring(2, 2)),
                                       Convert.ToInt32(sDate.Substring(0, 2)));

            // If neither flag is set, this default DateTime is what gets formatted, giving
            // "01010001".
            DateTime dtRetour = new DateTime();

            if (bDeb)
                dtRetour = dt.AddDays(-1);

            // When both flags are set, the end bound wins because it is applied last. For example,
            // "31122023" with bFin gives "01012024".
            if (bFin)
                dtRetour = dt.AddDays(1);

            // Builds the result back in the same DDMMYYYY layout as the input.
            return dtRetour.Day.ToString("00") + dtRetour.Month.ToString("00") + dtRetour.Year.ToString("0000");

        }

        /// <summary>
        /// Récupère le finess utilisé et contenu dans le fichier ini (contenu dans le dossier application)
        /// </summary>
        /// <param name="leCheminApplication">chemin du dossier de l'application</param>
        /// <returns>finess</returns>
        public static string RecuperationFinessDansFichierIni(string leCheminApplication)
        {
            //Le fichier se situe au même endroit que l'application
            DirectoryInfo repApplication = new DirectoryInfo(leCheminApplication);

            string sFiness = "";
            IniFile fichierIni;

            try
            {
                // Only the first *.ini file in the application folder is read. With no ini file,
                // indexing the empty array throws and the method returns null.
                FileInfo[] lesFichiers = repApplication.GetFiles("*.ini");
                fichierIni = new IniFile(lesFichiers[0].FullName);
                sFiness = fichierIni.IniReadValue("Param", "Finess");
            }
            catch
            {
                // null means the ini file could not be read; an empty string means the file was
                // read but the key was absent or empty.
                return null;
            }

            return sFiness;

        }

        /// <summary>
        /// Récupère la répertoire d'installation relatif de l'erpop utilisé dans le fichier ini (contenu dans le dossier application)
        /// </summary>
        /// <param name="leCheminApplication">chemin du dossier de l'application</param>
        /// <returns>repertoire d'installation d'e-POP</returns>
        public static string RecuperationEpopDansFichierIni(string leCheminApplication)
        {
            DirectoryInfo repApplication = new DirectoryInfo(leCheminApplication);

            string sEpop = "";
            IniFile fichierIni;

            try
            {
                // Same lookup as for the finess: first *.ini file, section Param, with null
                // returned on any failure.
                FileInfo[] lesFichiers = repApplication.GetFiles("*.ini");
                fichierIni = new IniFile(lesFichiers[0].FullName);
                sEpop = fichierIni.IniReadValue("Param", "RepEpop");
            }
            catch
            {
                return null;
            }

            return sEpop;

        }


        #region Methodes utiles

        /// <summary>
        /// Copie l'avis d'information dans le dossier application
        /// </summary>
        /// <param name="sPath1">Chemin source du fichier</param>
        /// <param name="sPath2">Chemin de la destination du fichier</param>
        /// <returns>bool indiquant si le fichier a bien été copié ou non</returns>
        public static bool CopieFic(string sPath1, string sPath2)
        {
            try
            {
                // A missing source gives false and leaves any existing destination untouched.
                if (File.Exists(sPath1))
                {
                    // Suppression de l'ancien si présent
                    Utilite.Util.Suppr(sPath2);

                    // This copy does not overwrite, so it relies on the delete just above. If that
                    // delete fails, a message is shown and then this copy throws, which gives
                    // false.
                    File.Copy(sPath1, sPath2);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }


        /// <summary>
        /// Affichage des fichiers annexes de log
        /// </summary>
        public static void LogClick(string sVal, bool bLancementValLog)
        {

            // The "FicLigErrLog" log is shown whether or not a treatment was launched.
            if (sVal == "FicLigErrLog")
            {
                Etapes.Traitement aTraitement = new Etapes.Traitement();
                aTraitement.AfficheLog(sVal);
            }
            else if (bLancementValLog == true)
            {
                Etapes.Traitement aTraitement = new Etapes.Traitement();
                aTraitement.AfficheLog(sVal);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Aucun traitement lancé, les fichiers annexes ne sont pas encore générés",
                    "Avertissement",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }


        /// <summary>
        /// Vérification si le chemin ne correspond pas au dossier d'installation dans lequel on ne peut pas enregistrer de fichiers
        /// </summary>
        /// <param name="sPath">chemin à vérifier</param>
        /// <returns>vrai si le chemin ne correspond pas au dossier d'installation</returns>
        public static bool noSaveInInstallDirectory(string sPath)
        {
            // This is a plain text prefix test, so a sibling folder whose name starts with the
            // startup path is also refused, and a different letter case is not. Returns false,
            // after warning the user, when the path is inside the install folder.
            if (sPath.StartsWith(System.Windows.Forms.Application.StartupPath))
            {
                System.Windows.Forms.MessageBox.Show(Constantes.Messages.Alertes.notInInstallDirectory,
                    "Export",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);

                return false;
            }

            return true;
        }
        #endregion
        #endregion

    }

}

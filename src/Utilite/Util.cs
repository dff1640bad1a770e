/*
 * Static helpers used around a processing run: they write the sections of a text anomalies report,
 * delete, test and copy files, build a timestamp name and open a file with an associated
 * application. EnTeteAno creates or overwrites the report and must come first. Every other report
 * writer opens the same path in append mode, writes its lines and closes it, so sections appear in
 * call order. Deletion failures show a warning box instead of being thrown, and the existence and
 * copy helpers turn any error into false, so callers keep going after a failed step.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace Utilite
{
    /// <summary>
    /// Description résumée de Util.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// Every member is static, so no instance is needed.
        /// </summary>
        public Util()
        {
        }


        // Ecriture de l'en-tete du fichier anomalies
        public static void EnTeteAno(string fichierLog, string sVerEtap1, string sVerEtap2)
        {
            // Opening with append set to false truncates an existing report or creates a new one,
            // so this header always starts the file. Like all writers here, it uses the system's
            // default ANSI code page.
            StreamWriter sw;
	        // Ecriture du titre dans le fichier
	        sw = new StreamWriter(fichierLog,false,System.Text.Encoding.Default);
	        sw.WriteLine("-----------------------------------------------------------------");
            sw.WriteLine("             CHAINAGE DES DONNEES PMSI DE L'HAD                  ");
            sw.WriteLine();
            sw.WriteLine("Version Etape1 : " + sVerEtap1);
            sw.WriteLine("Version Etape2 : " + sVerEtap2);
	        // DateTime.Now is turned into text with the current culture's date and time format.
	        sw.WriteLine("Date de traitement : "+DateTime.Now); 	
	        sw.WriteLine();
	        sw.WriteLine("Pour retrouver les enregistrements posant problème, visualiser le");
	        sw.WriteLine("fichier d'erreur (Menu [Visualisation]/[Erreurs de chainage])");  
            sw.Close();
        }

        // Ecriture du titre de section dans le fichier anomalies
        public static void FusionAnohHospp(string sTemp) 
        {
	        // Ecriture de la ligne dans le fichier
	        StreamWriter sw = new StreamWriter(sTemp,true,System.Text.Encoding.Default);
	        // Four empty lines separate this section from what precedes it; TriAnoPmsi and
	        // FusionAnopRam use the same layout with their own titles.
	        sw.WriteLine();
	        sw.WriteLine();
	        sw.WriteLine();
	        sw.WriteLine();
            sw.WriteLine("----------  Association entre patients et séjours  ----------");
            sw.WriteLine();
            sw.Close();
        }

        public static void TriAnoPmsi(string sTemp) 
        {
	        // Ecriture de la ligne dans le fichier
	        StreamWriter sw = new StreamWriter(sTemp,true,System.Text.Encoding.Default);
	        sw.WriteLine();
	        sw.WriteLine();
	        sw.WriteLine();
	        sw.WriteLine();
	        sw.WriteLine("--------  Détection de l'unicité du couple {patient, n° de séjour}  ----------");
	        sw.WriteLine();
            sw.Close();
        }

        public static void FusionAnopRam(string sTemp) 
        {
	        // Ecriture de la ligne dans le fichier
	        StreamWriter sw = new StreamWriter(sTemp,true,System.Text.Encoding.Default);
	        sw.WriteLine();
	        sw.WriteLine();
	        sw.WriteLine();
	        sw.WriteLine();
	        sw.WriteLine("---------------------  Association des patients aux RPSS  ---------------------");
	        sw.WriteLine();
            sw.Close();
        }

        /// <summary>
        /// Writes its title with no blank lines around it, unlike EcriDoubCleRss, which frames its
        /// title with blank lines.
        /// </summary>
        public static void EcriDoubParf(string sTemp) 
        {
            // Ecriture de la ligne dans le fichier
            StreamWriter sw = new StreamWriter(sTemp, true, System.Text.Encoding.Default);
            sw.WriteLine(" - DETECTION DES DOUBLONS PARFAITS ");
            sw.Close();
        }

        public static void EcriDoubCleRss(string sTemp) 
        {
            // Ecriture de la ligne dans le fichier
            StreamWriter sw = new StreamWriter(sTemp, true, System.Text.Encoding.Default);
            sw.WriteLine();
            sw.WriteLine(" - DETECTION DES DOUBLONS SUR LE N° RPSS ");
            sw.WriteLine();
            sw.Close();
        }

        public static void ResPafichierErreur(string sTemp) 
        {
            // Ecriture de la ligne dans le fichier
            StreamWriter sw = new StreamWriter(sTemp, true, System.Text.Encoding.Default);
            sw.WriteLine(" => Aucun doublon détécté");
            sw.Close();
        }


        /// <summary>
        /// The text written depends only on dFil2: any nonzero value, negative included, writes the
        /// count sentence, and zero writes the no-error line.
        /// </summary>
        public static void NbEnrTtAnoPmsi(string sTemp, decimal dPro1, decimal dFil1, decimal dPro2, decimal dFil2) 
        {
	        StreamWriter sw = new StreamWriter(sTemp,true,System.Text.Encoding.Default);
	        // Ecriture du nb d'enregistrements traités - Pour les enregistrements sains	
	        if (dFil2 != 0) 
            {
                // The ##,##0 format groups thousands with the current culture's separator; for
                // example, dPro1 = 1500 prints as 1,500 under a comma separator, and zero prints
                // as 0.
                sw.WriteLine("Sur un total de " + dPro1.ToString("##,##0") + " enregistrements lus, " + dFil2.ToString("##,##0")
                               + " sont des enregistrements");
		        sw.WriteLine("pour lesquels le même n° de séjour a été attribué à plusieurs patients."); 
		        sw.WriteLine("");
	        }
	        else 
            {
		        sw.WriteLine("- Pas d'enregistrements erronés détéctés."); 
		        sw.WriteLine("");
	        }

	        // The pointer to the error file is written after either branch.
	        sw.WriteLine("Pour retrouver les enregistrements posant problème, visualiser le");
	        sw.WriteLine("fichier d'erreur (Menu [Visualisation]/[Erreurs de chainage])"); 

            sw.Close();
        }

        // saut d'une ligne
        public static void LigVid(string sTemp) 
        {
	        // Ecriture de la ligne dans le fichier
	        StreamWriter sw = new StreamWriter(sTemp,true,System.Text.Encoding.Default);
	        sw.WriteLine();
            sw.Close();
        }


        /// <summary>
        /// A missing file is a no-op. Any error, including an invalid path rejected by the FileInfo
        /// constructor, ends in a warning box and a normal return, so callers cannot tell a failed
        /// deletion from a completed one.
        /// </summary>
        public static void Suppr(string sFic)
        {
            try
            {
                System.IO.FileInfo monFichier = new FileInfo(sFic);

                if (monFichier.Exists)
                {
                    monFichier.Delete();
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Erreur dans la suppression du fichier " + sFic, "Avertissement",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Returns false both for a missing file and for a path the FileInfo constructor rejects,
        /// such as an empty string.
        /// </summary>
        public static bool ExisteFichier(string sPathFic)
        {
            try
            {
                System.IO.FileInfo monFichier = new FileInfo(sPathFic);

                if (monFichier.Exists)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when the source is absent or the copy throws. The destination is first
        /// deleted through Suppr, whose failure shows a box but does not stop the copy, and Copy
        /// then overwrites it anyway.
        /// </summary>
        public static bool CopieFichier(string sPath1, string sPath2)
        {
            try
            {
                if (ExisteFichier(sPath1) == true)
                {
                    // Suppression de l'ancien si présent
                    if (ExisteFichier(sPath2) == true)
                    {
                        Util.Suppr(sPath2);
                    }

                    System.IO.File.Copy(sPath1, sPath2, true);

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }

        }


        /// <summary>
        /// Builds a 14-character year, month, day, hour, minute, second name from a single reading
        /// of the clock, so the date and time parts come from the same instant.
        /// </summary>
        public static string NomRepVal()
        {

            // ************** Construction du nom du rep. de validation - AAAAMMJJ_hms **************************************
            char[] annee = new char[2];
            DateTime date = System.DateTime.Now;
            annee[0] = '/';
            annee[1] = ':';
            string[] anneeRetenu;
            // The short date text is split on slashes and read as day, month, year, so this needs
            // the current culture to write dates in that order with '/'. The colon has no effect
            // on a date-only text.
            anneeRetenu = (date.Date).ToString("d").Split(annee);
            // Each part is left-padded; for example, a time of 9:05:07 adds 090507.
            string nRepVal = anneeRetenu[2].PadLeft(4, '0') + anneeRetenu[1].PadLeft(2, '0') + anneeRetenu[0].PadLeft(2, '0')
                     + date.Hour.ToString().PadLeft(2, '0') + date.Minute.ToString().PadLeft(2, '0') + date.Second.ToString().PadLeft(2, '0');

            return (nRepVal);
        }

        // Permet d'afficher un fichier d'export (hadetape.wks par exemple au format .pdf) après une demande de visualisation
        public static void Affiche(string sVarFic)
        {
            // A missing file gives a warning, while any exception during opening shows a message
            // about PDF viewers whatever the file type.
            try
            {
                if (ExisteFichier(sVarFic) == true)
                {
                    Ouvre(new FileInfo(sVarFic).FullName);
                }
                else
                {
                    MessageBox.Show("Le fichier demandé n'existe pas", "Avertissement",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch
            {
                MessageBox.Show("Le fichier ne peut s'ouvrir. Vous ne disposez peut-être pas d'application capable d'ouvrir un fichier au format PDF", "Avertissement",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }


        // Ouvre un fichier ou une adresse avec l'application associée : hors de Windows, par xdg-open
        public static void Ouvre(string sCible)
        {
            // On Unix the target goes to xdg-open in double quotes so a path with spaces stays one
            // argument; elsewhere the path itself is passed to Process.Start.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + sCible + "\"");
            else
                System.Diagnostics.Process.Start(sCible);
        }

        /// <summary>
        /// Removes a fixed list of intermediate files from sPath through Suppr, so an absent file
        /// is skipped and a failed one shows a box while the rest are still tried.
        /// </summary>
        public static void SuppressionFichiersTemporaires(string sPath)
        {
            Util.Suppr(sPath + @"\ANOHOSP1.SRT");
            Util.Suppr(sPath + @"\ANOHOSP1B.SRT");
            Util.Suppr(sPath + @"\ANO-PMSI.$$$");
            Util.Suppr(sPath + @"\ANO-PMSI.$$$.SRT");
            Util.Suppr(sPath + @"\ANO-PMSI.$$$.SRT1");
            Util.Suppr(sPath + @"\etape1.err");
            Util.Suppr(sPath + @"\etape1.log");
            Util.Suppr(sPath + @"\fich1.ssp");
            Util.Suppr(sPath + @"\fich2.ssp");
            Util.Suppr(sPath + @"\ficinterra.txt");
            Util.Suppr(sPath + @"\ficinterra.txt.srt");
            Util.Suppr(sPath + @"\HOSPMSI1.SRT");
            Util.Suppr(sPath + @"\hospmsi.$$$");
            Util.Suppr(sPath + @"\SRPSSA.$$$.srt");
            Util.Suppr(sPath + @"\fic_entree.bis.txt");
        }

        /// <summary>
        /// Empties the export, log and wks subfolders of appPath; only files are removed, and
        /// subfolders stay.
        /// </summary>
        public static void SuppressionFichiersPrecedents(string appPath)
        {
            Utilite.Util.SupprimeFichiers(appPath + @"\export");
            Utilite.Util.SupprimeFichiers(appPath + @"\log");
            Utilite.Util.SupprimeFichiers(appPath + @"\wks");
        }

        // Permet de supprimer tous les fichiers dans un répertoire
        public static void SupprimeFichiers(string sDir)
        {
            System.IO.DirectoryInfo repADeplacer = new DirectoryInfo(sDir);
            // GetFiles runs outside the try, so a missing folder throws to the caller instead of
            // showing a box.
            System.IO.FileInfo[] listefichiers = repADeplacer.GetFiles();

            try
            {
                // The first failed deletion leaves the loop, so the files after it are kept, and
                // the single box names the folder by its last segment only.
                for (int i = 0; i < listefichiers.Length; ++i)
                {
                    listefichiers[i].Delete();
                }
            }
            catch (Exception )
            {
                System.Windows.Forms.MessageBox.Show("Erreur dans la suppression des fichiers du dossier " + repADeplacer.Name);
            }
        }
    }
}

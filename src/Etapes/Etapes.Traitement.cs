/*
 * Runs the processing that follows initialisation for an RPSS input file. It checks the file's
 * format and consistency through external libraries, writes the run's file paths into paprica.ini,
 * builds intermediate files and runs the external trific sort on generated .ssp specifications. It
 * then chains the ANO, HOSP and PMSI outputs, handles an optional medication file, builds in/out
 * backup zips with a signature, and assembles the export zip. The constructor derives every
 * working directory from Application.StartupPath, and the g_ fields carry file paths from one step
 * to the next. Most failures are reported through a MessageBox and a false, empty or -1 return
 * rather than an exception.
 */
using System;
using System.IO;
using System.Text;
using UtilPOP;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

namespace Etapes
{
    /// <summary>
    /// Classe de Traitement
    /// elle exécute les parties de l'exécution de l'application de APRES l'Initialisation
    /// Elle utilise les classes de librairies externes ,les Dll externes dont le chemin est dans des variables statiques de la classe HAD.Routines
    /// Elle utilise les classes Export.Exportation,Sauvegarde.CreeZipSauvegarde et Sauvegarde.CreeFichierSignatureDatim pour gerer les fichiers à exporter à la fin
    /// </summary>
    public class Traitement
    {
        /// <summary>
        /// Path of etape1.log in wks. CreaAnoPmsi deletes it and rewrites its header, then the
        /// fusion and chaining steps pass it to the external routines.
        /// </summary>
        private string fichierLog;
        /// <summary>
        /// Error counterpart of fichierLog (etape1.err in wks), reset and reused in the same steps.
        /// </summary>
        private string fichierErr;
        /// <summary>
        /// Root for every other path field; the constructor sets it to the application start-up
        /// directory.
        /// </summary>
        private string appPath = "";
        private string wksPath = "";
        private string sFileExport = "";
        private string mnfPath = "";
        private string fichierManifeste = "";
        /// <summary>
        /// File-name suffix for the ANO/RAPSS zip. It is used for the mnf path in the constructor
        /// and for the export name sNomTt.ano_rapss.zip in FinTrait.
        /// </summary>
        private string sZipAnoRAPSS = "ano_rapss.zip";
        private string fichierZipAnoRapss = "";
        private string tmpPath = "";
        private string logPath = "";
        private string exportPath = "";
        /// <summary>
        /// Starting size of FinTrait's input backup array. FinTrait changes it in place: it is set
        /// to 2 when the processing type is not 2, and raised by one when a medication file is
        /// present.
        /// </summary>
        private int iNbTotFicSauv = 3;
        /// <summary>
        /// Starting size of FinTrait's output backup array. FinTrait increments it to match the
        /// eight fixed output entries, and adds three more for the medication files.
        /// </summary>
        private int iNbTotFicGeneres = 7;
        private string sauvPath = "";
        /// <summary>
        /// Version strings that Utilite.Util.EnTeteAno writes into the headers of etape1.log and
        /// etape1.err.
        /// </summary>
        private string sVerEtap1 = "1.1";
        private string sVerEtap2 = "1.1";
        private UtilPOP.ControlIntegrite oControl; 
        private string ctlPath;
        private string fichierSignature;
        private string rapssPath;
        private string fichCompPath;
        /// <summary>
        /// Becomes true only in TraiteFichiersComplementaires, once tt_MED returns something other
        /// than -1. FinTrait and CreaZipEpop2 read it to decide whether the three medication files
        /// are included.
        /// </summary>
        private bool _withFichierMedicament = false;
        /// <summary>
        /// Static, so every Traitement instance shares one value.
        /// </summary>
        public static string nomFicExport
        {
            get { return _nomFicExport; }
            set { _nomFicExport = value; }
        }
        public static string signatureDatim
        {
            get { return _signatureDatim; }
            set { _signatureDatim = value; }
        }
        public bool withFichierMedicament
        {
            get { return _withFichierMedicament; }
            set { _withFichierMedicament = value; }
        }
        /// <summary>
        /// Backing fields for the two static properties above; both start as empty strings.
        /// </summary>
        private static string _nomFicExport = string.Empty;
        private static string _signatureDatim = string.Empty;

        /// <summary>
        /// Variables publiques de classe
        /// </summary>
        public string sIni = "paprica.ini";
        /// <summary>
        /// Paths passed between steps. g_FicRs, g_Ano and g_Hosp are set from outside, g_Med is set
        /// by TraiteFichiersComplementaires, and the six remaining ones are filled by EcritGlobales
        /// from paprica.ini.
        /// </summary>
        public string g_FicRs = "";
        public string g_Ano = "";
        public string g_Hosp = "";
        public string g_Med = "";
        public string g_FicLog = "";
        public string g_FicAno = "";
        public string g_FicRAPSSsor = "";
        public string g_FicDiff = "";
        public string g_FicLogAno = "";
        public string g_FicErrAno = "";

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        public Traitement()
        {
            // Paths are built by string concatenation with backslashes, so the layout assumes
            // Windows separators. fichCompPath keeps a trailing backslash because EcritIniGenra
            // appends a bare file name to it.
            oControl = new UtilPOP.ControlIntegrite();
            appPath = Application.StartupPath;
            wksPath = appPath + @"\wks";
            sauvPath = appPath + @"\sauvegarde";
            logPath = appPath + @"\log";
            rapssPath = appPath + @"\rapss";
            fichCompPath = appPath + @"\fichComp\";
            ctlPath = appPath + @"\ctlvertemp\";
            mnfPath = appPath + @"\mnf";
            tmpPath = mnfPath + @"\tmp";
            exportPath = appPath + @"\export";
            fichierSignature = ctlPath + @"\sgndatim.ver";
            fichierLog = wksPath + @"\etape1.log";
            fichierErr = wksPath + @"\etape1.err";
            // The manifest name comes from Constantes.Globales; the ANO/RAPSS zip path reuses the
            // sZipAnoRAPSS suffix under mnf.
            fichierManifeste = mnfPath + @"\" + Constantes.Globales.fichierManifeste;
            fichierZipAnoRapss = mnfPath + @"\" + sZipAnoRAPSS;
        }

        /// <summary>
        /// Contrôle du format du fichier entrée
        /// </summary>
        public bool ControleFormatFichierRPSS(string sPathFicRPSS)
        {
            // Declared outside the try so the catch block can close the reader when reading or
            // Substring throws.
            StreamReader oSTR = null;
            try
            {
                oSTR = new StreamReader(sPathFicRPSS, Encoding.Default);
                string entRPSS_Long = oSTR.ReadLine();
                // Only the first three characters of the first line decide the format. An empty
                // file makes ReadLine return null, and the resulting exception gives false after
                // the file is closed.
                string entRPSS_Court = entRPSS_Long.Substring(0, 3);
                
                // Vérification du type de formulaire
                foreach (string formatAccepte in Constantes.Globales.formatsAcceptes)
                {
                    // The exact three-character prefix is compared with each accepted format, and
                    // the first match closes the reader and returns true. A first line shorter
                    // than three characters makes Substring throw, which gives false.
                    if (entRPSS_Court == formatAccepte)
                    {
                        oSTR.Close();
                        return true;
                    }
                }
                oSTR.Close();
            }
            catch
            {
                if (oSTR != null) oSTR.Close();
            }
            return false;

        }

        /// <summary>
        /// Contrôle de cohérence du fichier entrée
        /// </summary>
        public int ControlRpss(string sFicEntreTri, string sNomtt)
        {
            // Runs the external coherence check on the sorted input, using appPath as the base
            // directory the library is given.
            QUATEVIA.API.PP.HAD.PAPRICA.CtrlPAPRICA oCtlRPSS = new QUATEVIA.API.PP.HAD.PAPRICA.CtrlPAPRICA();
            int retour;
            try
            {
                retour = oCtlRPSS.CtrlEnchRPSS(sFicEntreTri, appPath);
            }
            catch
            {
                // 99 is the value this method returns when CtrlEnchRPSS throws; otherwise the
                // library's own return code is passed through unchanged.
                retour = 99;
            }

            // The ctrl_ench_rpss.ctl file in wks is copied to rapss as sNomtt.ctl whatever retour
            // holds. FinTrait later lists that rapss copy among the files to back up.
            string fileIn = wksPath + @"\ctrl_ench_rpss.ctl";
            string fileOut = rapssPath + @"\" + sNomtt + ".ctl";

            Utilite.Util.CopieFichier(fileIn, fileOut);
            return retour;
        }

        /// <summary>
        /// Appel tt PAPRICA conversion en DST
        /// </summary>
        public bool AppelPAPRICA(string sFicPath, int iIndexTrim, string sAnnee)
        {
            string annee, ficHospp;
            // Turns the month index into the period bounds: the start is always "0101"+year and
            // the end is the month's last day+year. For example, index 2 gives "0101YYYY" and
            // "3103YYYY".
            RenvoiBornePeriod(iIndexTrim, sAnnee, out annee, out ficHospp);

            // Both bounds go through RenvoiDateBornePlusOuMoinsUn with opposite flag pairs before
            // AppGenrapss. A nonzero return stops the method before any intermediate file is
            // created.
            if (HAD.AppelDllExternes.AppGenrapss(appPath, HAD.Routines.RenvoiDateBornePlusOuMoinsUn(annee, true, false), HAD.Routines.RenvoiDateBornePlusOuMoinsUn(ficHospp, false, true)) != 0)
            {
                return false;
            }

            if (!CreaFicsInter(sFicPath, wksPath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Crée les fichiers intermediaires de tri
        /// </summary>
        public bool CreaFicsInter(string sNomFicEntree, string sPath)
        {
            // The steps must run in this order: this call writes ficinterra.txt and hospmsi.$$$,
            // the .ssp names ficinterra.txt as input, trific sorts it, and CreaFicModFin numbers
            // the sorted lines into SRPSSA.$$$.srt.
            if (!CreaFicModInter(sNomFicEntree, sPath + @"\ficinterra.txt", sPath + @"\hospmsi.$$$")) return false;

            //Creation du ssp pour mod pour le tri par trific- en sortie fichier ent vers DST
            CreaSspRapssMod(sPath + @"\fich1.ssp", sPath + @"\ficinterra.txt", sPath + @"\ficinterra.txt.srt");

            // CreaSspRapssMod reports its own errors and returns nothing, so a failed .ssp write
            // only shows up here if goTrific then returns nonzero.
            ulong u_enreg_in, u_enreg_out;

            //Tri via dll trific - En sortie ficinterra.txt.srt(fichier entrée ordonné)
            if (HAD.AppelDllExternes.goTrific(sPath + @"\fich1.ssp", out u_enreg_in, out u_enreg_out) != 0)
            {
                return false;
            }

            //Mise en forme du fichier pour trf en DST
            if (!CreaFicModFin(sPath + @"\ficinterra.txt.srt", sPath + @"\SRPSSA.$$$.srt")) return false;

            return true;
        }

        /// <summary>
        /// Mise en forme du fichier pour trf en DST
        /// </summary>
        public bool CreaFicModInter(string sFicEnt, string sFicSortSRAPSS, string sFicSortHosp)
        {
            // The reader and both writers are opened before the try, so a missing input or an
            // unwritable output throws to the caller instead of returning false.
            StreamReader fichEnt = new StreamReader(sFicEnt);
            StreamWriter fichierSortieSRAPSS = new StreamWriter(sFicSortSRAPSS, false, Encoding.Default);
            StreamWriter fichierSortieHosp = new StreamWriter(sFicSortHosp, false, Encoding.Default);
            StringBuilder strb = new StringBuilder();
            string zoneFiness;
            string zoneFinessGeo;
            StringBuilder sous_chaineNumSejour = new StringBuilder();
            StringBuilder sous_chaineDateEntree = new StringBuilder();
            try
            {
                // The FINESS and geographic FINESS zones are taken once from the first line and
                // repeated on every SRAPSS output line.
                strb.Append(fichEnt.ReadLine());
                //Le numero de sequence FA est remplacé par NumSej avec le NumSéq pour ano-Hosp
                zoneFiness = strb.ToString().Substring(Constantes.FormatRPSS.numeroFinessPos, Constantes.FormatRPSS.numeroFinessLng);
                zoneFinessGeo = strb.ToString().Substring(Constantes.FormatRPSS.numeroFinessGeoPos, Constantes.FormatRPSS.numeroFinessGeoLng);
                // ReadLine returns null at end of file and appending null adds nothing, so the
                // loop stops at end of file or at the first blank line.
                while (strb.ToString().Trim() != "")
                {
                    //récupération des zones pour SRAPSS
                    sous_chaineNumSejour.Append(strb.ToString().Substring(Constantes.FormatRPSS.numeroSejourPos, Constantes.FormatRPSS.numeroSejourLng));
                    sous_chaineDateEntree.Append(strb.ToString().Substring(Constantes.FormatRPSS.dateEntreePos, Constantes.FormatRPSS.dateEntreeLng));
                    // Each SRAPSS line is the stay number, then the entry date, then the two
                    // FINESS zones, all cut at positions set in Constantes.FormatRPSS.
                    fichierSortieSRAPSS.WriteLine(sous_chaineNumSejour.ToString() + sous_chaineDateEntree.ToString() + zoneFiness + zoneFinessGeo);
                    //récupération des zones pour HOSPMSI
                    fichierSortieHosp.WriteLine(sous_chaineNumSejour.ToString() + sous_chaineNumSejour.ToString());
                    // All three buffers are cleared before the next read so that zones from one
                    // record never carry into the next.
                    strb.Remove(0, strb.Length);
                    sous_chaineNumSejour.Remove(0, sous_chaineNumSejour.Length);
                    sous_chaineDateEntree.Remove(0, sous_chaineDateEntree.Length);
                    strb.Append(fichEnt.ReadLine());
                }
            }
            catch
            {
                // A line too short for any Substring position ends processing with false. The
                // finally block still closes the files, so partial outputs stay on disk.
                return false;
            }
            finally
            {
                fichEnt.Close();
                fichierSortieSRAPSS.Close();
                fichierSortieHosp.Close();
            }
            return true;
        }

        /// <summary>
        /// Mise en forme du fichier pour trf en DST
        /// </summary>
        public bool CreaFicModFin(string sFicEnt, string sFicSort)
        {
            StreamReader fichEnt = new StreamReader(sFicEnt);
            StreamWriter fichierSortie = new StreamWriter(sFicSort, false, Encoding.Default);
            StringBuilder strb = new StringBuilder();

            // Sequence number inserted into each output line, starting at 1.
            int iOrdreEnreg = 1; // une var index pour ne pas passer par le somm(1) du stringbuilder
            try
            {
                strb.Append(fichEnt.ReadLine());
                while (strb.ToString().Trim() != "")
                {
                    // Each output line is the first 28 characters, a zero-padded five-digit
                    // sequence number, then characters 28 to 45; anything after is dropped. For
                    // example, the 7th line gets "00007". From 100000 on, ToString prints six
                    // digits and shifts the tail. A line shorter than 46 characters throws and
                    // returns false.
                    fichierSortie.WriteLine(strb.ToString().Substring(0, 28) + iOrdreEnreg.ToString("00000") + strb.ToString().Substring(28, 18));
                    strb.Remove(0, strb.Length);
                    strb.Append(fichEnt.ReadLine());
                    iOrdreEnreg++;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                fichEnt.Close();
                fichierSortie.Close();
            }
            return true;
        }

        /// <summary>
        /// Création du fichier ANO_PMSI
        /// </summary>
        public bool CreaAnoPmsi()
        {
            // Both log files are emptied and given fresh headers before the three phases run in
            // order: ANO sort, HOSP sort, then fusion. Each later phase runs only if the earlier
            // one succeeded.
            Utilite.Util.Suppr(fichierLog);
            Utilite.Util.Suppr(fichierErr);
            Utilite.Util.EnTeteAno(fichierLog, sVerEtap1, sVerEtap2);
            Utilite.Util.EnTeteAno(fichierErr, sVerEtap1, sVerEtap2);

            //Première phase de tri: tri ANO
            if (!TriAnoHosp(wksPath))
            {
                MessageBox.Show("Problème dans le traitement du fichier ANO-HOSP", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            //Deuxième phase de tri : tri HOSP
            if (!TriHospPmsi(wksPath))
            {
                MessageBox.Show("Problème dans le traitement du fichier HOSP-PMSI", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            //Troisième phase de tri : tri ANOHOSPP
            if (!Utilite.Util.ExisteFichier(FusionAnopHospp(wksPath, fichierLog, fichierErr)))
            {
                // The fusion counts as successful only if the path returned by AppEtap1 exists on
                // disk.
                MessageBox.Show("Problème lors de la fusion ANO-HOSP / HOSP-PMSI", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Crée le chaînage a partir des fusions internes antérieures
        /// </summary>
        public bool CreaRhaChain(string sNom)
        {
            //Chaînage séjour par séjour si nécessaire
            if (!TriAnoPmsi(wksPath, fichierLog, fichierErr))
            {
                // TriAnoPmsi works on the etape1.log and etape1.err files that CreaAnoPmsi resets
                // and fills. A failure here stops before AppEtap2 builds the chaining file.
                MessageBox.Show("Problème dans le traitement du fichier ANO-PMSI", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            //puis affichage du résultat suivant l'étape 2

            if (!HAD.AppelDllExternes.AppEtap2(appPath, sNom, fichierLog, fichierErr))
            {
                MessageBox.Show("Problème dans la génération du fichier de chaînage", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fusionne les fichiers de log internes antérieurs à ANOPHOSPP
        /// </summary>
        public string FusionAnopHospp(string sPath, string fichierLog, string fichierErr)
        {
            //Création du rapport

            Utilite.Util.FusionAnohHospp(fichierLog);
            // The parameters shadow the fields of the same name. Both files go through
            // FusionAnohHospp before AppEtap1 runs, and AppEtap1's returned path is what
            // CreaAnoPmsi checks for existence.
            Utilite.Util.FusionAnohHospp(fichierErr);
            return HAD.AppelDllExternes.AppEtap1(appPath, sPath, fichierErr);
        }
        /// <summary>
        /// Handles the optional medication file. It builds the stay/sequence correspondence table,
        /// converts the medication file with tt_MED, then copies the results into wks and log under
        /// the run name.
        /// </summary>
        public bool TraiteFichiersComplementaires(string sNomTt, string fichierMedicament, string finess, string annee, string periode)
        {
            // An empty path means no medication file. The method returns true and leaves
            // _withFichierMedicament as it was.
            if (fichierMedicament != string.Empty)
            {
                if (!File.Exists(fichierMedicament))
                {
                    MessageBox.Show("Le fichier médicament indiqué n'a pas pu être trouvé : veuillez renseigner le chemin complet du fichier", "Traitement FichComp", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    g_Med = fichierMedicament;
                    try
                    {
                        //récupérer l'ensemble des paramètres dans le ini pour le passage à la Dll

                        ////Chemin access base
                        string sPath = Application.StartupPath + @"\sys\bd\" + Constantes.Globales.nomBaseDonnees;
                        // Jet OLEDB connection string pointing at the database in sys\bd, passed
                        // to CFichComp.
                        string sCnxStr = @"provider = Microsoft.Jet.OLEDB.4.0;Data Source= " + sPath;

                        ////Appel classe
                        QUATEVIA.API.PP.GENRSA.CFichComp fichComp = new QUATEVIA.API.PP.GENRSA.CFichComp(sCnxStr);

                        ////fichier entrée correspondance
                        string sFileIn = appPath + @"\fichComp\noSejourNoSeq.txt";
                        // The correspondence table is built from noSejourNoSeq.txt (the
                        // FicNumSejNumSeq path in paprica.ini) into fichComp\Out, which is created
                        // if missing, before tt_MED runs.
                        string sFileFmt = appPath + @"\sys\fmt\nosej_noseq.fmt";
                        string sTmpPath = appPath + @"\fichComp\Out\";
                        if (!System.IO.Directory.Exists(sTmpPath))
                        {
                            System.IO.Directory.CreateDirectory(sTmpPath);
                        }
                        fichComp.CreerTabCor(sFileIn, sFileFmt, sTmpPath);

                        ////fichier medicament
                        string sFmtMed = appPath + @"\sys\fmt\med_pat.fmt";
                        int iResult = fichComp.tt_MED(finess, annee, periode, fichierMedicament, sFmtMed, sTmpPath);
                        // -1 from tt_MED returns false without a message. Any other value marks
                        // the run as having a medication file.
                        if (iResult == -1)
                        {
                            return false;
                        }
                        else
                        {
                            _withFichierMedicament = true;
                        }

                        //récupérer le fichier medpat   
                        string sRpertoirePathMed = Application.StartupPath + @"\fichComp\Out\";
                        string sRpertoirePathResult = Application.StartupPath + @"\wks\";
                        string sRpertoirePathLog = Application.StartupPath + @"\log\";
                        // The flag is already set at this point, so a missing med_pat_exp.txt
                        // still leaves it true while the method returns false.
                        if (File.Exists(sRpertoirePathMed + @"med_pat_exp.txt"))
                        {
                            // The export goes to wks as sNomTt.med. Each log is copied to both wks
                            // and log under sNomTt.med.log.txt and sNomTt.med.pblg.txt, the wks
                            // names that FinTrait adds to the output backup.
                            HAD.Routines.CopieFic(sRpertoirePathMed + @"med_pat_exp.txt", sRpertoirePathResult + sNomTt + ".med");//med sur wks
                            HAD.Routines.CopieFic(sRpertoirePathMed + @"med_pat.log.txt", sRpertoirePathResult + sNomTt + ".med.log.txt");
                            HAD.Routines.CopieFic(sRpertoirePathMed + @"med_pat.log.txt", sRpertoirePathLog + sNomTt + ".med.log.txt");//méd log sur log
                            HAD.Routines.CopieFic(sRpertoirePathMed + @"med_ansi.log.txt", sRpertoirePathResult + sNomTt + ".med.pblg.txt");//médid log sur wks
                            HAD.Routines.CopieFic(sRpertoirePathMed + @"med_ansi.log.txt", sRpertoirePathLog + sNomTt + ".med.pblg.txt");// med id log sur log
                        }
                        else
                        {
                            MessageBox.Show("Le fichier d'export des médicaments n'a pas pu être généré : veuillez vérifier votre fichier des médicaments", "Traitement FichComp", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Le traitement du fichier médicament n'a pas abouti pour la raison suivante : " + System.Environment.NewLine + ex.Message, "Traitement FichComp", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Builds two path lists, copies them into freshly emptied wks\sauvin and wks\sauvout
        /// folders, zips both folders into sauvegarde, then computes the signature from the copied
        /// files.
        /// </summary>
        public bool FinTrait(string sNomTt, int iTt)
        {
            try
            {
                //Récupération des fichiers pour export
                if (iTt != 2)            // Pas de HOSP si traitement = DGF 05 ou OQN 25
                {
                    // Processing types other than 2 carry no HOSP file, so the input array shrinks
                    // to 2 slots: FICRS and ANO. With a medication file, the sizes become 3 (type
                    // not 2) or 4 (type 2).
                    iNbTotFicSauv = 2;
                }

                if (withFichierMedicament)
                {
                    iNbTotFicSauv++;
                }
                string[] arFicsSausvegardeIn = new string[iNbTotFicSauv];      // Tableau surdimensionné pour eventuels fichiers env. identiques dans répertoire IN

                //6 nomfic.ano_rapss.zip /s nomfic.chk /s nomfic.dif.txt /s nomfic.err.non.bloq.txt /wks/nomfic.vis.html 
                //nomfic.log.txt /wks/nomfic.med /wks/nomfic.med.log.txt /wks/nomfic.med.pblg.txt
                iNbTotFicGeneres++;
                if (withFichierMedicament)
                {
                    iNbTotFicGeneres = iNbTotFicGeneres + 3;
                }

                string[] arFicsSausvegardeOut = new string[iNbTotFicGeneres];     // Tableau surdimensionné pour eventuels fichiers env. identiques dans répertoire OUT

                arFicsSausvegardeIn[0] = g_FicRs; // Le fichier à normer

                arFicsSausvegardeIn[1] = g_Ano; // Le fichier ANO

                // When the type is 2 but g_Hosp does not exist, slot 2 stays null.
                if (Utilite.Util.ExisteFichier(g_Hosp) && iTt == 2) // Dans le cas non previsible par Paprica
                {
                    arFicsSausvegardeIn[2] = g_Hosp;					// Le fichier HOSP sauf si dgf ou oqn					
                }

                if (withFichierMedicament)
                {
                    // The medication file always takes the last input slot: index 2 when the type
                    // is not 2, index 3 when it is.
                    arFicsSausvegardeIn[iNbTotFicSauv - 1] = g_Med;
                }
                // i walks the eight fixed outputs and then the three medication files, so it ends
                // exactly at the array length computed above.
                int i = 0;
                arFicsSausvegardeOut[i++] = g_FicAno;					// le fichier ano-1
                arFicsSausvegardeOut[i++] = g_FicDiff;					// fichier .dif sauf si dgf ou oqn
                arFicsSausvegardeOut[i++] = g_FicErrAno;				// fichier ano-0
                arFicsSausvegardeOut[i++] = g_FicLog;					// fichier .err.bloq
                arFicsSausvegardeOut[i++] = g_FicLogAno;				// fichier ano-2
                arFicsSausvegardeOut[i++] = g_FicRAPSSsor;              // fichier rapss sortie, mais il faut d'abord utiliser fichrapssent

                //Recup des fichiers a zipper dans exports
                string zipNom = sNomTt + "." + sZipAnoRAPSS;
                // The export zip in the export folder and the rapss .ctl written by ControlRpss
                // are backed up with the report files.
                arFicsSausvegardeOut[i++] = exportPath + @"\" + zipNom;

                arFicsSausvegardeOut[i++] = Application.StartupPath + @"\rapss\" + sNomTt + @".ctl";

                string sRepWks = Application.StartupPath + "\\wks";

                if (withFichierMedicament)
                {
                    string medFileName = sNomTt + ".med";
                    string medLogFileName = sNomTt + ".med.log.txt";
                    string medPblgFileName = sNomTt + ".med.pblg.txt";
                    arFicsSausvegardeOut[i++] = sRepWks + "\\" + medFileName;
                    arFicsSausvegardeOut[i++] = sRepWks + "\\" + medLogFileName;
                    arFicsSausvegardeOut[i++] = sRepWks + "\\" + medPblgFileName;
                }

                string rertIn = sRepWks + @"\sauvin\";
                string rertOut = sRepWks + @"\sauvout\";

                // Both folders are emptied or recreated so that the zips and the signature cover
                // only this run's files.
                if (!Directory.Exists(rertIn))
                {
                    Directory.CreateDirectory(rertIn);
                }
                else
                {
                    Utilite.Util.SupprimeFichiers(rertIn);
                    Directory.Delete(rertIn);
                    Directory.CreateDirectory(rertIn);
                }

                if (!Directory.Exists(rertOut))
                {
                    Directory.CreateDirectory(rertOut);
                }
                else
                {
                    Utilite.Util.SupprimeFichiers(rertOut);
                    Directory.Delete(rertOut);
                    Directory.CreateDirectory(rertOut);
                }

                // Copie des fichiers In/Out (même nom fichier)
                foreach (string ficIn in arFicsSausvegardeIn)
                {
                    // Files keep their names when copied, so two sources with the same file name
                    // end up as a single file in the folder.
                    string fileName = Path.GetFileName(ficIn);
                    string newFficSauvegardeIn = rertIn + fileName;
                    Utilite.Util.CopieFichier(ficIn, newFficSauvegardeIn);
                }

                foreach (string ficOut in arFicsSausvegardeOut)
                {
                    string fileName = Path.GetFileName(ficOut);
                    string newFficSauvegardeOut = rertOut + fileName;
                    Utilite.Util.CopieFichier(ficOut, newFficSauvegardeOut);
                }

                // Backup names take the form sNomTt.<NomRepVal>.in.zip and
                // sNomTt.<NomRepVal>.out.zip in the sauvegarde folder.
                string nomSauv = sNomTt + "." + Utilite.Util.NomRepVal();
                string fileNameIn = nomSauv + ".in.zip";
                string fileNameOut = nomSauv + ".out.zip";

                // Crée la sauvegarde
                string dirSauvegarde = Application.StartupPath + "\\sauvegarde";
                if (!Sauvegarde.CreeZipSauvegardeInOut(rertIn, rertOut, dirSauvegarde, fileNameIn, fileNameOut))
                {
                    return false;
                }

                // Calcul du fichier signature à partir du zip creer pour la sauvegarde et des fichier out signegardé
                return Sauvegarde.CreeFichierSignatureDatim(Directory.GetFiles(rertIn), Directory.GetFiles(rertOut));
            }//fin try
            catch
            {
                // Any exception in the copy, zip or signature steps ends here with false.
                MessageBox.Show("Erreur de fin de traitement : la création de la sauvegarde ou le calcul de la signature Datim n'ont pas pu être effectués. " +
                    "Veuillez essayer de relancer le traitement",
                    "Fin de traitement",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        //Supprime les fichiers temporaires du répertoire du wks et les repertoires IN et OUT crée dans la méthode FinTrait
        public void SupprFinTrait()
        {
            // Deletes the temporary files in wks through
            // Utilite.Util.SuppressionFichiersTemporaires.
            Utilite.Util.SuppressionFichiersTemporaires(wksPath);
        }

        /// <summary>
        /// Crée le zip
        /// </summary>
        public bool CreaZipEpop2(string nomFichier, bool exDGF, bool exOQN, string signature)
        {
            // Stays empty when neither flag is set. When both are set, "oqn" wins because its test
            // comes second.
            string repertoireName = string.Empty;

            Export.Exportation oExport = new Export.Exportation();
            try
            {
                // Formulaire de sortie
                if (exDGF)
                {
                    repertoireName = "dgf";
                }
                if (exOQN)
                {
                    repertoireName = "oqn";
                }

                // Répertoire d'ou l'on récupère les fichiers
                string sRepWks = Application.StartupPath + "\\" + "wks";
                // Fichiers au format sauv
                string repertoireLectureFichierSauv = sRepWks + "\\sauvout\\";

                //Export des fichiers in methode FinTrait
                foreach (string extensionRecheche in Constantes.Globales.extensionsZip)
                {
                    // Files are read from the sauvout copy made by FinTrait, so FinTrait must have
                    // run first. For each pattern in Constantes.Globales.extensionsZip, only the
                    // first match is added.
                    string[] fichOutRechupe = Directory.GetFiles(repertoireLectureFichierSauv, extensionRecheche);
                    if (fichOutRechupe.Length != 0)
                    {
                        oExport.AjoutExport(fichOutRechupe[0]);
                    }
                }

                // fichier clair de médicament
                if (withFichierMedicament)
                {
                    // The clear medication file is also taken from the sauvout copy, under the
                    // name nomFichier.med.
                    string nomFicMed = Application.StartupPath + "\\wks\\sauvout\\\\";
                    nomFicMed = nomFicMed + nomFichier + ".med";
                    oExport.AjoutExport(nomFicMed);
                }
                
                //Signature datim
                string chemFichSignature = Application.StartupPath + "\\wks";
                // The signature file sgndatim.ver is expected directly in wks and is always added
                // to the export.
                chemFichSignature += "\\sgndatim.ver";
                oExport.AjoutExport(chemFichSignature);

                //Génération de l'export zip
                oExport.GenereExport(nomFichier, repertoireName, signature);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Le fichier d'export n'a pas pu être généré, une erreur s'est produite : " + ex.Message, "Export E-pop - Création du zip d'export", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Vérification de la signature du logiciel par rapport à celle qui doit etre calculé
        /// </summary>
        public static bool VerificationSignature(string sSgnACmp)
        {
            // lecture variable xml
            try
            {
                // Reads sys\paprica.cfg and compares the signature attribute of its paprica
                // element with sSgnACmp.
                string sSgnLue = "";
                string sFicXML = System.Windows.Forms.Application.StartupPath + @"\sys\paprica.cfg" ;
                XmlTextReader pappricaXMLReader = new XmlTextReader(sFicXML);
                // Setting XmlResolver to null stops the reader from resolving external DTDs or
                // entities.
                pappricaXMLReader.XmlResolver = null;
                // The whole document is read, so if several paprica elements exist the last one's
                // attribute is kept. A missing attribute yields null from GetAttribute, which does
                // not equal a non-null expected value.
                while (pappricaXMLReader.Read())
                {
                    if (pappricaXMLReader.Name == "paprica" && pappricaXMLReader.NodeType == XmlNodeType.Element)
                    {
                        sSgnLue = pappricaXMLReader.GetAttribute("signature");
                    }
                }
                pappricaXMLReader.Close();
                // Any mismatch shows a message and returns false; the caller is told through the
                // message that the application will close.
                if (sSgnLue != sSgnACmp)
                {
                    MessageBox.Show("Signature de l'application incorrecte, veuillez réeffectuer la mise à jour. L'application va fermer.", "Vérification de la signature de Paprica", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Une erreur est survenue lors du contrôle de la signature de l'application, veuillez réeffectuer la mise à jour. Le message d'erreur est le suivant : "
                    + ex.Message, "Vérification de la signature de Paprica",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Calcul la signature du logiciel par rapport à celle qui doit etre calculéee
        /// </summary>
        public static string CalculSignature(string cheminApplication)
        {
            // Set to false as soon as one listed file is missing; the names of missing files are
            // accumulated with spaces for the warning.
            bool bTestExistFichieraConsiderer = true;
            string fichierManquants = string.Empty;
            // Every file whose content feeds the application signature. Adding or removing an
            // entry changes the set passed to CalculVersion.
            string[] arFichierAControler = {
                                               cheminApplication + @"\any2csv.dll",
                                               cheminApplication + @"\atihutils.dll",
                                               cheminApplication + @"\ATIHZipLib64.dll",
                                               cheminApplication + @"\ControlIntegrite.dll",
                                               cheminApplication + @"\crcmagic.dll",
                                               cheminApplication + @"\ctrlPAPRICA.dll",
                                               cheminApplication + @"\etape1.dll",
                                               cheminApplication + @"\etape2.dll",
                                               cheminApplication + @"\GestionArchivePOP.dll",
                                               cheminApplication + @"\libCtlRPSS.dll",
                                               cheminApplication + @"\librapss.dll",
                                               cheminApplication + @"\libttficpat.dll",
                                               cheminApplication + @"\paprica.exe",
                                               cheminApplication + @"\sortsol.dll",
                                               cheminApplication + @"\trific.dll",
                                               cheminApplication + @"\ZipLib64.dll",
                                               cheminApplication + @"\sys\paprica.xml",
                                               cheminApplication + @"\sys\fmt\info_rpss.fmt",
                                               cheminApplication + @"\sys\fmt\nosej_noseq.fmt",
                                               cheminApplication + @"\sys\fmt\med_pat.fmt",
                                               cheminApplication + @"\sys\ssp\r1.skl",
                                               cheminApplication + @"\tables\codegeog.tab",
                                               cheminApplication + @"\tables\diagctrl.tab",
                                               cheminApplication + @"\tables\hadghpec.tab",
                                               cheminApplication + @"\tables\reffghad.tab",
                                               cheminApplication + @"\tables\transint.tab",
                                               cheminApplication + @"\tables\transstd.tab"
                                           };
            try
            {
                // All entries are checked before deciding, so the warning lists every missing
                // file, not only the first.
                foreach (string fichierAConsiderer in arFichierAControler)
                {
                    if (!Utilite.Util.ExisteFichier(fichierAConsiderer))
                    {
                        fichierManquants = fichierManquants + " " + fichierAConsiderer;
                        bTestExistFichieraConsiderer = false;
                    }
                }

                if (bTestExistFichieraConsiderer)
                {
                    // The version is calculated only when every listed file exists. Otherwise, and
                    // on any exception, an empty string is returned after a message.
                    return UtilPOP.ControlIntegrite.CalculVersion(arFichierAControler);
                }

                MessageBox.Show("Il manque le(s) fichier(s) indispensable(s) : " + fichierManquants, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                return string.Empty;
            }
            catch
            {
                MessageBox.Show("Il manque un fichier pour le calcul de la signature de l'application, veuillez ré-installer le logiciel.", 
                    "Calcul de la signature applicative",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return string.Empty;
            } 
        }



        /// <summary>
        /// Recherche le numero finess dans le fichier RPSS entree
        /// </summary>
        public bool RechercheFinessFichierRPSS(string sPathFicRPSS, bool bDGF, bool bOQN)
        {
            try
            {
                // Only the first line of the RPSS file is read to find the FINESS number.
                StreamReader oSTR = new StreamReader(sPathFicRPSS, Encoding.Default);
                string entRPSS_Long = oSTR.ReadLine();
                string val_FINESS = "";
                // Accepts nine characters: two digits, or 2A or 2B, followed by seven digits. For
                // example, 123456789 and 2B1234567 match, but 2C1234567 and an eight-digit value
                // do not.
                Regex reg = new Regex("^(\\d{2}|[2][AB])\\d{7}$");
                try
                {
                    // DGF reads the FINESS zone and OQN the geographic zone; if both flags are
                    // true, OQN's value overwrites DGF's. With neither flag, the value stays empty
                    // and fails the regex.
                    if (bDGF)
                        val_FINESS = entRPSS_Long.Substring(Constantes.FormatRPSS.numeroFinessPos, Constantes.FormatRPSS.numeroFinessLng);
                    if (bOQN)
                        val_FINESS = entRPSS_Long.Substring(Constantes.FormatRPSS.numeroFinessGeoPos, Constantes.FormatRPSS.numeroFinessGeoLng);
                }
                catch
                {
                    oSTR.Close();
                    return false;
                }

                // A valid number is stored under Param/Finess in paprica.ini by ChangeParam.
                bool bFinessValide = reg.IsMatch(val_FINESS);
                //Maintenant qu'on sait que c'est bon on stocke le paramètre FINESS dans paprica.ini
                //car l'utilisateur n'aura plus jamais à le saisir par la suite
                if (bFinessValide)
                    ChangeParam("Finess", val_FINESS);

                oSTR.Close();
                return bFinessValide;
            }
            catch
            {
                // Also reached when the file cannot be opened; in that case no reader was created.
                return false;
            }
        }

        /// <summary>
        /// Copie les fichiers temporaires
        /// </summary>
        public void CopieTemp(string sPath, string sIni)
        {
            // Destination paths come from the PAPRICA section that EcritIniGenra filled for this
            // run.
            Ini.IniFile oIni = new Ini.IniFile(appPath + "\\" + sIni);
            string[] file = Directory.GetFiles(sPath, "etape1.log");
            if (file.Length != 0)
            {
                Utilite.Util.CopieFichier(file[0], oIni.IniReadValue("PAPRICA", "FicanoLog"));
            }

            file = Directory.GetFiles(sPath, "etape1.err");
            if (file.Length != 0)
            {
                Utilite.Util.CopieFichier(file[0], oIni.IniReadValue("PAPRICA", "FicanoErr"));
            }


            // Only the first *.ano file in sPath is copied to the Ficano path.
            file = Directory.GetFiles(sPath, "*.ano");
            if (file.Length != 0)
            {
                Utilite.Util.CopieFichier(file[0], oIni.IniReadValue("PAPRICA", "Ficano"));
            }
        }

        /// <summary>
        /// Supprime les fichiers ticket mods, Crée un ficher epur en wks(fich_epurAnoTicketMod) et stocke son ctl en Wks(fic_epurAnoTicketMod.ctl)
        /// </summary>
        public long CreaFicEpur(string sFicEntree, string finess, bool exDGF, bool exOQN, int periode, int annee)
        {
            FileInfo fiF = new FileInfo(sFicEntree);

            ulong u_nbeBloq = 0, u_nbeNonBloq = 0, u_nbeLignes = 0;

            QUATEVIA.API.PP.UTILS.Any2ansi oAny2ansi = new QUATEVIA.API.PP.UTILS.Any2ansi();
            QUATEVIA.API.PP.HAD.PAPRICA.CtlRPSS oCtlRPSS = new QUATEVIA.API.PP.HAD.PAPRICA.CtlRPSS();

            // ctlCoherRPSS writes the filtered records to fic_sortie.txt and the per-line errors
            // to LignefichierErr.log.txt. any2ansi then converts fic_sortie.txt to
            // fic_entree.bis.txt, which CreaFicTriEntree sorts next.
            string sFicEpur = wksPath + @"\fic_sortie.txt";
            string finCorrec_ano_Hosp = wksPath + @"\fic_entree.bis.txt"; // utilisé pour le tri ano-Hosp

            try
            {
                oCtlRPSS.ctlCoherRPSS(fiF.FullName, sFicEpur, Application.StartupPath + @"\wks\LignefichierErr.log.txt",
                finess, exDGF, exOQN, periode, annee, out u_nbeBloq, out u_nbeNonBloq, out u_nbeLignes);

                oAny2ansi.any2ansi(sFicEpur, finCorrec_ano_Hosp);
            }
            catch (Exception ex)
            {
                // An exception from either library returns -1, the same value as blocking errors
                // below.
                MessageBox.Show(ex.Message, "Erreur");
                return -1;
            }

            // Any blocking record gives -1, the same value as an exception. Otherwise the count
            // of non-blocking records is returned.
            if (u_nbeBloq != 0)
            {
                return -1;
            }

            return (long)u_nbeNonBloq;

        }

        /// <summary>
        /// Modifie certains paramètres dans paprica.ini
        /// </summary>
        public void ChangeParam(string sParam, string sValeur)
        {
            // Values go to the Param section, unlike the PAPRICA section used by the processing
            // paths.
            Ini.IniFile oIni = new Ini.IniFile(appPath + "\\" + sIni);
            oIni.IniWriteValue("Param", sParam, sValeur);

        }

        /// <summary>
        /// Affiche le Log pour Ensemble Rhaa Chainage
        /// </summary>
        public void AfficheLog(string sVarLg)
        {
            // sVarLg is a key in the PAPRICA section, such as FicanoLog. Nothing is shown when
            // paprica.ini is missing.
            if (Utilite.Util.ExisteFichier(appPath + "\\" + sIni))
            {
                Ini.IniFile oIni = new Ini.IniFile(appPath + "\\" + sIni);
                Utilite.Util.Affiche(oIni.IniReadValue("PAPRICA", sVarLg));
            }
        }

        /// <summary>
        /// Crée le paramètrage nécessaire à PRPRICA
        /// </summary>
        public void iniPaprica(string sFicOrig, string sFicEntree, int iTt, string sNomtt)
        {
            // Writing must come first: EcritGlobales reads back the paths EcritIniGenra has just
            // written, so the g_ fields match this run's name.
            EcritIniGenra(sIni, iTt, sNomtt, sFicEntree, sFicOrig);
            EcritGlobales(sIni);
        }

        /// <summary>
        /// Crée le paramétrage nécessaire à PAPRICA dans paprica.ini
        /// </summary>
        private string EcritIniGenra(string sIni, int iChain, string sParam, string sFicEntree, string sFicOrig)
        {
            // Every output name derives from sParam. For example, sParam "T1" gives
            // rapss\T1.rapss, rapss\T1.ano, log\T1.err.bloq.txt and log\T1.chainage.log.txt.
            Ini.IniFile oIni = new Ini.IniFile(appPath + "\\" + sIni);
            oIni.IniWriteValue("PAPRICA", "Chainage", iChain.ToString());

            oIni.IniWriteValue("PAPRICA", "RepTab", appPath + @"\tables\");

            oIni.IniWriteValue("PAPRICA", "FicRPSSorig", sFicOrig);

            oIni.IniWriteValue("PAPRICA", "FicRAPSSent", sFicEntree);
            oIni.IniWriteValue("PAPRICA", "FicRAPSSsor", rapssPath + @"\" + sParam + ".rapss");
            oIni.IniWriteValue("PAPRICA", "FicNumSejNumSeq", fichCompPath + @"noSejourNoSeq.txt");
            oIni.IniWriteValue("PAPRICA", "FicErrBloq", logPath + @"\" + sParam + ".err.bloq.txt");
            oIni.IniWriteValue("PAPRICA", "FicErrNonBloq", logPath + @"\" + sParam + ".err.non.bloq.txt");
            oIni.IniWriteValue("PAPRICA", "FicDiff", logPath + @"\" + sParam + ".dif.txt");
            oIni.IniWriteValue("PAPRICA", "FicLog", logPath + @"\" + sParam + ".log.txt");
            oIni.IniWriteValue("PAPRICA", "Ficano", rapssPath + @"\" + sParam + ".ano");
            oIni.IniWriteValue("PAPRICA", "FicanoLog", logPath + @"\" + sParam + ".chainage.log.txt");
            oIni.IniWriteValue("PAPRICA", "FicanoErr", logPath + @"\" + sParam + ".chainage.err.txt");
            oIni.IniWriteValue("PAPRICA", "FicCtlLog", wksPath + @"\ctrl_ench_rpss.log.html");
            oIni.IniWriteValue("PAPRICA", "FicLigErrLog", wksPath + @"\LignefichierErr.log.txt");
            // Export is given the same value as Chainage. The returned ini path is not used by
            // iniPaprica.
            oIni.IniWriteValue("PAPRICA", "Export", iChain.ToString());

            return oIni.path;
        }

        /// <summary>
        /// Crée le chemin de sauvegarde dans paprica.ini
        /// </summary>
        public void EcritGlobales(string sIni)
        {
            // Copies six output paths from the PAPRICA section into the g_ fields that FinTrait
            // puts in the output backup.
            Ini.IniFile oIni = new Ini.IniFile(appPath + "\\" + sIni);
            g_FicRAPSSsor = oIni.IniReadValue("PAPRICA", "FicRAPSSsor");
            g_FicDiff = oIni.IniReadValue("PAPRICA", "FicDiff");
            g_FicLog = oIni.IniReadValue("PAPRICA", "FicLog");
            g_FicAno = oIni.IniReadValue("PAPRICA", "Ficano");
            g_FicLogAno = oIni.IniReadValue("PAPRICA", "FicanoLog");
            g_FicErrAno = oIni.IniReadValue("PAPRICA", "FicanoErr");
        }

        /// <summary>
        /// Displays a file from wks by its bare name.
        /// </summary>
        public void AfficheLogWks(string sNomFic)
        {
            Utilite.Util.Affiche(wksPath + @"\" + sNomFic);
        }

        /// <summary>
        /// Creates only the folders that are missing. mnf and ctlvertemp are not created here.
        /// </summary>
        public void CreationRepertoiresTravail()
        {
            if (!Directory.Exists(exportPath))
                Directory.CreateDirectory(exportPath);
                        
            if (!Directory.Exists(logPath))
                Directory.CreateDirectory(logPath);

            if (!Directory.Exists(sauvPath))
                Directory.CreateDirectory(sauvPath);

            if (!Directory.Exists(wksPath))
                Directory.CreateDirectory(wksPath);

            if (!Directory.Exists(rapssPath))
                Directory.CreateDirectory(rapssPath);

            if (!Directory.Exists(fichCompPath))
                Directory.CreateDirectory(fichCompPath);
        }

        /// <summary>
        /// Véirification de l'existence du fichier d'export avant exportation
        /// </summary>
        public bool VerificationPresenceFichierExport(string repertoireExport, string nomfic)
        {
            // Same name pattern as the export zip listed in FinTrait and copied by
            // CopierFichierExport.
            return Utilite.Util.ExisteFichier(repertoireExport + "\\" + nomfic + ".ano_rapss.zip");
        }

        /// <summary>
        /// Copie les fichiers temporaires et les fichiers de sauvegarde
        /// </summary>
        public void AppelSauvegarde()
        {
            // Copie des fichiers temporaires
            CopieTemp(wksPath, sIni);

        }

        /// <summary>
        /// Supprime les fichiers générés par le traitement précédent
        /// </summary>
        public void SuppressionFichiersTraitementPrecedent()
        {
            Utilite.Util.SuppressionFichiersPrecedents(appPath);
        }

        /// <summary>
        /// Copier le fichier à exporter dans le repertoire d'export utilisateur
        /// </summary>
        public bool CopierFichierExport(string sDirOut, string nomFic)
        {
            string nomFicExport = nomFic + ".ano_rapss.zip";
            // The zip keeps its name when copied from the internal export folder to the user's
            // folder; the result of CopieFichier is passed through.
            return Utilite.Util.CopieFichier(exportPath + @"\" + nomFicExport, sDirOut + @"\" + nomFicExport);
        }

        /// <summary>
        /// Calcul la periode de début et de fin à partir du mois sélectionné
        /// </summary>
        private void RenvoiBornePeriod(int iIndexTrim, string sAnnee, out string sDateDeb, out string sDateFin)
        {
            // Indexes above 11 are clamped to December. A negative index is not clamped and makes
            // the array access throw.
            if (iIndexTrim > 11) iIndexTrim = 11;

            // ddMM last day of each month, indexed 0 to 11. February is fixed at 28.
            string[] jourFinMois = { "3101", "2802", "3103", "3004", "3105", "3006", "3107", "3108", "3009", "3110", "3011", "3112" };

            // For example, index 1 with year "YYYY" gives "0101YYYY" to "2802YYYY".
            sDateDeb = "0101" + sAnnee;
            sDateFin = jourFinMois[iIndexTrim] + sAnnee;
        }

        /// <summary>
        /// Appel la dll de tri du fichier RPSS fichier Entree 
        /// </summary>
        public string CreaFicTriEntree()
        {
            // Sorts fic_entree.bis.txt, produced by CreaFicEpur, into fic_entree.srt using the
            // keys from CreaSspRPSS. Returns an empty string if the sort fails.
            string sFicEntTriOut = wksPath + @"\fic_entree.srt";
            string sFicOut_Rpss_Mod = wksPath + @"\fic_entree.bis.txt";

            CreaSspRPSS(wksPath + @"\fich1.ssp", sFicOut_Rpss_Mod, sFicEntTriOut);

            ulong uNbEnrIn, uNbEnrOut;
            if (HAD.AppelDllExternes.goTrific(wksPath + @"\fich1.ssp", out uNbEnrIn, out uNbEnrOut) != 0) return "";

            return sFicEntTriOut;
        }

        /// <summary>
        /// Two trific passes over g_Ano with the same key spec. The first uses the RECORD duplicate
        /// filter into anohosp1b.srt; the second uses the KEYS filter into anohosp1.srt. fich1.ssp
        /// is overwritten between passes, so each .ssp must be written just before its own goTrific
        /// call.
        /// </summary>
        public bool TriAnoHosp(string sPath)
        {
            // tri ano
            CreaSspAno1(sPath + @"\fich1.ssp", g_Ano, sPath + @"\anohosp1b.srt");
            ulong uNbEnrIn, uNbEnrOut1, uNbEnrOut2;
            if (HAD.AppelDllExternes.goTrific(sPath + @"\fich1.ssp", out uNbEnrIn, out uNbEnrOut1) != 0) return false;

            CreaSspAno2(sPath + @"\fich1.ssp", sPath + @"\anohosp1b.srt", sPath + @"\anohosp1.srt");
            ulong uNbEnrOut;
            if (HAD.AppelDllExternes.goTrific(sPath + @"\fich1.ssp", out uNbEnrOut2, out uNbEnrOut) != 0) return false;
            // Fin

            return true;
        }

        public bool TriHospPmsi(string sPath)
        {
            // Without an explicit HOSP file, the hospmsi.$$$ written by CreaFicModInter in wks is
            // used; Windows file names ignore case.
            if (g_Hosp == "")
            {
                g_Hosp = wksPath + @"\HOSPMSI.$$$";
            }
            // tri hosp
            CreaSspHosp(sPath + @"\fich1.ssp", g_Hosp, sPath + @"\hospmsi1.srt");
            ulong uNbEnrIn, uNbEnrOut;
            if (HAD.AppelDllExternes.goTrific(sPath + @"\fich1.ssp", out uNbEnrIn, out uNbEnrOut) != 0) return false;
            // Fin

            return true;
        }

        /// <summary>
        /// The log and error files are prepared before the first sort. EcriDoubCleRss runs on the
        /// error file between the two passes, and the second pass logs to that file too. Both
        /// passes share fich2.ssp, separate from the fich1.ssp used elsewhere.
        /// </summary>
        public bool TriAnoPmsi(string sPath, string fichierLog, string fichierErr)
        {
            // std id0 pour 1er tri
            Utilite.Util.TriAnoPmsi(fichierLog);
            // std id0 pour 1er tri
            Utilite.Util.TriAnoPmsi(fichierErr);

            // tri
            CreaSspPmsi1(sPath + @"\fich2.ssp", sPath + @"\ANO-PMSI.$$$", sPath + @"\ANO-PMSI.$$$.srt1");
            ulong uNbEnrIn, uNbEnrOut1, uNbEnrOut2;
            if (HAD.AppelDllExternes.goTrific(sPath + @"\fich2.ssp", out uNbEnrIn, out uNbEnrOut2) != 0) return false;

            // std id01 
            Utilite.Util.EcriDoubCleRss(fichierErr);

            // tri
            CreaSspPmsi2(sPath + @"\fich2.ssp", sPath + @"\ANO-PMSI.$$$.srt1", sPath + @"\ANO-PMSI.$$$.srt", fichierErr);
            // The first sort's two counts land in uNbEnrIn and uNbEnrOut2; the second sort's land
            // in uNbEnrOut1 and uNbEnrOut.
            ulong uNbEnrOut;
            if (HAD.AppelDllExternes.goTrific(sPath + @"\fich2.ssp", out uNbEnrOut1, out uNbEnrOut) != 0) return false;

            // Ajoute des infos pour ano-pmsi
            Utilite.Util.NbEnrTtAnoPmsi(fichierLog, uNbEnrIn, uNbEnrOut2, uNbEnrOut1, uNbEnrOut);
            // All four counts are written to the log in that order. When the second sort outputs
            // no record, ResPafichierErreur is applied to the error file.
            if (uNbEnrOut == 0) Utilite.Util.ResPafichierErreur(fichierErr);

            return true;
        }


        #region ssp & fmt
        /// <summary>
        /// Crée le fichier SSP pour le tri RPSS fichier Entree
        /// </summary>
        public void CreaSspRPSS(string sFicSsp, string sInput, string sOutput)
        {
            // Every .ssp writer below follows this pattern. The outer catch covers opening the
            // file, the inner catch covers writing, and both only show a message, so the caller
            // learns nothing. The finally block closes the writer before the stream.
            try
            {
                FileStream oFichier = new FileStream(sFicSsp, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter oSSP = new StreamWriter(oFichier, Encoding.Default);
                try
                {
                    // Ecrit le nom du fichier INPUT, fichier de sortie et du séparateur entre les zones de tri
                    Utilite.Util.Suppr(sOutput);
                    // The output file is deleted first so that a failed sort cannot leave an
                    // earlier result under the same name.
                    oSSP.WriteLine("INPUTFILE(" + sInput + ")");
                    oSSP.WriteLine("OUTPUTFILE(" + sOutput + ")");
                    oSSP.WriteLine("FILETYPE(DELIMITED," + '\u0022' + @"0x00" + '\u0022' + " ," + '\u0022' + @"0x0D,0x0A" + '\u0022' + ")");
                    // This is the only spec with three KEY lines. It writes no FILTER line, so
                    // duplicates are kept for the input sort.
                    oSSP.WriteLine("KEY(String,ASC,0,41,20)");
                    oSSP.WriteLine("KEY(String,ASC,0,95,2)");
                    oSSP.WriteLine("KEY(String,ASC,0,132,3)");
                }
                // gestion de l'exception
                catch
                {
                    MessageBox.Show("Erreur dans la création d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    oSSP.Close();
                    oFichier.Close();
                }
            }
            catch
            {
                MessageBox.Show("Erreur dans l'ouverture d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Crée le fichier ssp pour le tri ano-HOSP premier tri
        /// </summary>
        private void CreaSspAno1(string sFicSsp, string sInput, string sOutput)
        {
            // ANO first pass: one key, with duplicates filtered at RECORD level.
            try
            {
                FileStream oFichier = new FileStream(sFicSsp, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter oSSP = new StreamWriter(oFichier, Encoding.Default);
                try
                {
                    // Ecrit le nom du fichier INPUT, fichier de sortie et du séparateur entre les zones de tri
                    Utilite.Util.Suppr(sOutput);
                    oSSP.WriteLine("INPUTFILE(" + sInput + ")");
                    oSSP.WriteLine("OUTPUTFILE(" + sOutput + ")");
                    oSSP.WriteLine("FILETYPE(DELIMITED," + '\u0022' + @"0x00" + '\u0022' + " ," + '\u0022' + @"0x0D,0x0A" + '\u0022' + ")");
                    oSSP.WriteLine("KEY(String,ASC,0,25,20)");
                    oSSP.WriteLine("FILTER(DUPLICATES,RECORD)");
                }
                // gestion de l'exception
                catch
                {
                    MessageBox.Show("Erreur dans la création d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    oSSP.Close();
                    oFichier.Close();
                }
            }
            catch
            {
                MessageBox.Show("Erreur dans l'ouverture d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Crée le fichier ssp pour le tri ano-HOSP deuxième tri
        /// </summary>
        private void CreaSspAno2(string sFicSsp, string sInput, string sOutput)
        {
            // ANO second pass: the same key as the first pass, but with duplicates filtered at
            // KEYS level.
            try
            {
                FileStream oFichier = new FileStream(sFicSsp, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter oSSP = new StreamWriter(oFichier, Encoding.Default);
                try
                {
                    // Ecrit le nom du fichier INPUT, fichier de sortie et du séparateur entre les zones de tri
                    Utilite.Util.Suppr(sOutput);
                    oSSP.WriteLine("INPUTFILE(" + sInput + ")");
                    oSSP.WriteLine("OUTPUTFILE(" + sOutput + ")");
                    oSSP.WriteLine("FILETYPE(DELIMITED," + '\u0022' + @"0x00" + '\u0022' + " ," + '\u0022' + @"0x0D,0x0A" + '\u0022' + ")");
                    oSSP.WriteLine("KEY(String,ASC,0,25,20)");
                    oSSP.WriteLine("FILTER(DUPLICATES,KEYS)");
                }
                // gestion de l'exception
                catch
                {
                    MessageBox.Show("Erreur dans la création d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    oSSP.Close();
                    oFichier.Close();
                }
            }
            catch
            {
                MessageBox.Show("Erreur dans l'ouverture d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Crée le fichier ssp pour le tri Hosp
        /// </summary>
        private void CreaSspHosp(string sFicSsp, string sInput, string sOutput)
        {
            // HOSP sort: one key, with duplicates filtered at RECORD level.
            try
            {
                FileStream oFichier = new FileStream(sFicSsp, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter oSSP = new StreamWriter(oFichier, Encoding.Default);
                try
                {
                    // Ecrit le nom du fichier INPUT, fichier de sortie et du séparateur entre les zones de tri
                    Utilite.Util.Suppr(sOutput);
                    oSSP.WriteLine("INPUTFILE(" + sInput + ")");
                    oSSP.WriteLine("OUTPUTFILE(" + sOutput + ")");
                    oSSP.WriteLine("FILETYPE(DELIMITED," + '\u0022' + @"0x00" + '\u0022' + " ," + '\u0022' + @"0x0D,0x0A" + '\u0022' + ")");
                    oSSP.WriteLine("KEY(String,ASC,0,20,20)");
                    oSSP.WriteLine("FILTER(DUPLICATES,RECORD)");
                }
                // gestion de l'exception
                catch
                {
                    MessageBox.Show("Erreur dans la création d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    oSSP.Close();
                    oFichier.Close();
                }
            }
            catch
            {
                MessageBox.Show("Erreur dans l'ouverture d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Crée le fichier ssp pour le tri ano-PMSI premier tri
        /// </summary>
        public void CreaSspPmsi1(string sFicSsp, string sInput, string sOutput)
        {
            // First ANO-PMSI pass: one key, with duplicates filtered at RECORD level.
            try
            {
                FileStream oFichier = new FileStream(sFicSsp, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter oSSP = new StreamWriter(oFichier, Encoding.Default);
                try
                {
                    // Ecrit le nom du fichier INPUT, fichier de sortie et du séparateur entre les zones de tri
                    Utilite.Util.Suppr(sOutput);
                    oSSP.WriteLine("INPUTFILE(" + sInput + ")");
                    oSSP.WriteLine("OUTPUTFILE(" + sOutput + ")");
                    oSSP.WriteLine("FILETYPE(DELIMITED," + '\u0022' + @"0x00" + '\u0022' + " ," + '\u0022' + @"0x0D,0x0A" + '\u0022' + ")");
                    oSSP.WriteLine("KEY(String,ASC,0,22,20)");
                    oSSP.WriteLine("FILTER(DUPLICATES,RECORD)");
                }
                // gestion de l'exception
                catch
                {
                    MessageBox.Show("Erreur dans la création d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    oSSP.Close();
                    oFichier.Close();
                }
            }
            catch
            {
                MessageBox.Show("Erreur dans l'ouverture d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Crée le fichier ssp pour le tri ano-PMSI deusième tri
        /// </summary>
        public void CreaSspPmsi2(string sFicSsp, string sInput, string sOutput, string fichierErr)
        {
            // Second ANO-PMSI pass: the only spec with a LOGFILE line, directing trific's log to
            // the given error file with the TRUE option.
            try
            {
                FileStream oFichier = new FileStream(sFicSsp, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter oSSP = new StreamWriter(oFichier, Encoding.Default);
                try
                {
                    // Ecrit le nom du fichier INPUT, fichier de sortie et du séparateur entre les zones de tri
                    Utilite.Util.Suppr(sOutput);
                    oSSP.WriteLine("INPUTFILE(" + sInput + ")");
                    oSSP.WriteLine("OUTPUTFILE(" + sOutput + ")");
                    oSSP.WriteLine("FILETYPE(DELIMITED," + '\u0022' + @"0x00" + '\u0022' + " ," + '\u0022' + @"0x0D,0x0A" + '\u0022' + ")");
                    oSSP.WriteLine("LOGFILE(" + fichierErr + ",TRUE" + ")");
                    oSSP.WriteLine("KEY(String,ASC,0,22,20)");
                    oSSP.WriteLine("FILTER(DUPLICATES,KEYS)");
                }
                // gestion de l'exception
                catch
                {
                    MessageBox.Show("Erreur dans la création d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    oSSP.Close();
                    oFichier.Close();
                }
            }
            catch
            {
                MessageBox.Show("Erreur dans l'ouverture d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Crée le fichier ssp pour le tri Modif
        /// </summary>
        public void CreaSspRapssMod(string sFicSsp, string sInput, string sOutput)
        {
            // Sort of ficinterra.txt in CreaFicsInter: one key, with duplicates filtered at KEYS
            // level.
            try
            {
                FileStream oFichier = new FileStream(sFicSsp, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter oSSP = new StreamWriter(oFichier, Encoding.Default);
                try
                {
                    // Ecrit le nom du fichier INPUT, fichier de sortie et du séparateur entre les zones de tri
                    Utilite.Util.Suppr(sOutput);
                    oSSP.WriteLine("INPUTFILE(" + sInput + ")");
                    oSSP.WriteLine("OUTPUTFILE(" + sOutput + ")");
                    oSSP.WriteLine("FILETYPE(DELIMITED," + '\u0022' + @"0x00" + '\u0022' + " ," + '\u0022' + @"0x0D,0x0A" + '\u0022' + ")");
                    oSSP.WriteLine("KEY(String,ASC,0,0,20)");
                    oSSP.WriteLine("FILTER(DUPLICATES,KEYS)");
                }
                // gestion de l'exception
                catch
                {
                    MessageBox.Show("Erreur dans la création d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    oSSP.Close();
                    oFichier.Close();
                }
            }
            catch
            {
                MessageBox.Show("Erreur dans l'ouverture d'un fichier temporaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

    }
}

/*
 * Holds the application's shared constants, grouped into classes by use: global settings and file
 * names, absolute test inputs, folder and file path fragments, message titles and texts, export
 * identifiers and field offsets in an RPSS record. Callers build paths by joining an application
 * folder, a Repertoires fragment and a Fichiers name, so the backslashes each piece already
 * carries matter. Globales uses static fields, which can be changed at run time. The other classes
 * use const, whose values are copied into each calling assembly at compile time, so changing one
 * means rebuilding its callers.
 */
namespace Constantes
{
    public class Globales
    {
        /// <summary>
        /// The manifest name carries its extension with a dot, while extensionManifeste holds it
        /// without one, so the two are not interchangeable when building or matching names.
        /// </summary>
        public static string fichierManifeste = "manifeste.mnf";
        public static string extensionManifeste = "mnf";
        /// <summary>
        /// These entries are wildcard search patterns, the form a directory file search expects,
        /// not bare extensions.
        /// </summary>
        public static string[] extensionsZip = { "*.rapss", "*.ano", "*.ctl" };

        public static string[] formatsAcceptes = { "H02", "H12", "HA2", "HB2" };
        /// <summary>
        /// Month names are indexed from zero, so month number m (1 to 12) is read as mois[m - 1];
        /// for example, 3 gives Mars.
        /// </summary>
        public static string[] mois = { "Janvier", "Février", "Mars", "Avril", "Mai", "Juin", "Juillet", "Aout", "Septembre", "Octobre", "Novembre", "Décembre" };

        public static string nomBaseDonnees = "paprica.mdb";
        /********* e-POP *********/

        public static string repertoireEpopParDefaut = @"C:\Program Files\e-POP";
        /// <summary>
        /// Begins with a backslash so it can be appended directly to a folder such as
        /// repertoireEpopParDefaut, which has no trailing separator.
        /// </summary>
        public static string fichierEpopExecutable = @"\e-POP.exe";
        public static string periodeTest = @"12";
    }


    /// <summary>
    /// Absolute paths to sample input files; they resolve only where these exact folders exist.
    /// </summary>
    public class Test
    {

        /*** Fichiers des CO (2007) ***/
        public const string cheminFicRPSSPublic = @"C:\Tests\Paprica\RPSS 2007\Client 1_Etablissement Public ex-BGH\RPSS_20070424184035_2007T1.txt";
        public const string cheminFicAnoPublic = @"C:\Tests\Paprica\RPSS 2007\Client 1_Etablissement Public ex-BGH\RPSS_ANO-HOSP20070424184035_20071.txt";
        public const string cheminFicMedPublic = @"C:\Tests\Paprica\RPSS 2007\Client 1_Etablissement Public ex-BGH\med_t12007.txt";
        public const string cheminFicHosp = @"C:\Tests\Paprica\hosppmsi_test130_ghpc.txt";

        public const string cheminFicRPSSPrive = @"C:\Tests\Paprica\RPSS 2007\Client 2_Etablissement privee ex-OQN\RPSS_20070424190813_2007T1.txt";
        public const string cheminFicAnoPrive = @"C:\Tests\Paprica\RPSS 2007\Client 2_Etablissement privee ex-OQN\RPSS_ANO-HOSP20070424190813_20071.txt";
    }

    /// <summary>
    /// Each fragment begins with a backslash so it appends to a folder path that has no trailing
    /// separator. wks, log, rapss or tmp end without a separator and need a file name that starts
    /// with one, while fmt, tables or bd end with one and take a bare file name.
    /// </summary>
    public class Repertoires
    {
        public const string wks = "\\wks";
        public const string fmt = "\\sys\\fmt\\";
        public const string tables = "\\tables\\";
        public const string sauvin = "\\sauvin\\";
        public const string sauvout = "\\sauvout\\";
        /// <summary>
        /// Joined with Fichiers.etape1Log, which starts with a backslash, this gives the relative
        /// path \log\etape1.log.
        /// </summary>
        public const string log = "\\log";
        public const string sauvegarde = "\\sauvegarde";
        public const string rapss = "\\rapss";
        public const string fichComp = "\\fichComp\\";
        public const string ctlvertemp = "\\ctlvertemp\\";
        public const string mnf = "\\mnf";
        public const string tmp = "\\tmp";
        public const string export = "\\export";
        public const string bd = "\\sys\\bd\\";
        public const string fichCompOut = @"\fichComp\Out\";
    }

    /// <summary>
    /// Mixes names that start with a backslash, meant to follow a folder without a trailing
    /// separator, with extensions and bare names meant to follow a base name or a fragment ending
    /// in a backslash.
    /// </summary>
    public class Fichiers
    {
        public const string ctlVersionSignature = @"\sgndatim.ver";
        /// <summary>
        /// Already includes the sys subfolder, so it is appended to the application folder alone
        /// rather than to a Repertoires fragment.
        /// </summary>
        public const string fichierConfig = "\\sys\\paprica.cfg";
        public const string etape1Log = "\\etape1.log";
        public const string etape1Err = "\\etape1.err";
        /// <summary>
        /// Extensions include the leading dot, so a base name x becomes x.ano_rapss.zip by plain
        /// concatenation.
        /// </summary>
        public const string extensionFichierExport = ".ano_rapss.zip";
        public const string extensionFichierMedicament = ".med";
        public const string extensionFichierLogMedicament = ".med.log.txt";
        public const string extensionFichierLogPblgMedicament = ".med.pblg.txt";

        public const string nomFichierAnsiLibttFicPat = "med_ansi.log.txt";

        public const string extensionFichierControl = ".ctl";
        public const string nomFichierNoSejNoSeq = "noSejourNoSeq.txt";

        public const string formatNoSejNoSeq = "nosej_noseq.fmt";
        public const string formatMedicament = "med_pat.fmt";

    }
    

    public class NomMessage
    {
        public const string export = "Export";
        public const string fichComp = "Traitement FichComp";
        public const string finTraitement = "Fin de traitement";
        public const string verificationSignatureApplication = "Vérification de la signature de Paprica";
    }

    public class Messages
    {
        public class Etapes
        {
            public const string monMessage = "ET voilà";
            public const string renseignerFichiers = "Renseignement des fichiers en entrée de traitement";
            public const string renseignerFichierRPSS = "Veuillez renseigner votre fichier RPSS";

        }
        /// <summary>
        /// Texts ending with a colon and a space, such as pbSuppressionLoadAppli,
        /// controleSignature, erreurTraitementFichComp, creationSauvegarde and
        /// fichierExportNonGenere, are prefixes to which the caller appends an error message.
        /// </summary>
        public class Alertes
        {
            public const string fichierBaseNonPresent =
                @"La base de données nécessaire à l'application n'a pas été trouvée. L'installation est incomplète : l'application va fermer.";
            public const string pbSuppressionLoadAppli = @"Une erreur s'est produite lors de la suppression des répertoires temporaires wks et fichComp : veuillez ne pas tenir compte de cette erreur. L'erreur est la suivante : ";
            public const string signatureApplicationIncorrecte = "Signature de l'application incorrecte, veuillez réeffectuer la mise à jour. L'application va fermer.";
            public const string controleSignature = "Une erreur est survenue lors du contrôle de la signature de l'application, veuillez réeffectuer la mise à jour. Le message d'erreur est le suivant : ";
            public const string notInInstallDirectory = @"Chemin incorrect, vous ne pouvez enregistrer des fichiers dans le répertoire d'installation";
            public const string manqueFichierPourSignature = @"Il manque un fichier pour le calcul de la signature de l'application, veuillez ré-installer le logiciel.";

            public const string fichierMedicamentAbsent = @"Le fichier médicament indiqué n'a pas pu être trouvé : veuillez renseigner le chemin complet du fichier";
            public const string erreurTraitementFichComp = @"Le traitement du fichier médicament n'a pas abouti pour la raison suivante : ";
            public const string creationSauvegarde = @"La sauvegarde n'a pas pu être effectuée : le traitement ne peut pas se poursuivre. Veuillez relancer le traitement. L'erreur est la suivante : ";
            
            public const string finTraitement = @"Erreur de fin de traitement : la création de la sauvegarde ou le calcul de la signature Datim n'ont pas pu être effectués. Veuillez essayer de relancer le traitement";

            public const string fichierMedicamentNonGenere = "Le fichier d'export des médicaments n'a pas pu être généré : veuillez vérifier votre fichier des médicaments";
            public const string fichierExportNonGenere = "Le fichier d'export n'a pas pu être généré, une erreur s'est produite : ";
        }
    }
   
    public class ExportEpop
    {
        public const string statutDGF = "dgf";
        public const string statutOQN = "oqn";
        public const string applicationCible = "mat2a";
        public const string champPMSI = "had";
        public const string typArchive = "ano-rapss";
    }
    /// <summary>
    /// Position and length pairs of fields in a fixed-width RPSS line. The geographic number starts
    /// at 12, right after the first number (3 + 9), so these two fields are contiguous.
    /// </summary>
    public class FormatRPSS
    {
        public const int numeroFinessPos = 3;
        public const int numeroFinessLng = 9;
        public const int numeroFinessGeoPos = 12;
        public const int numeroFinessGeoLng = 9;
        public const int numeroSejourPos = 41;
        public const int numeroSejourLng = 20;
        public const int dateEntreePos = 85;
        public const int dateEntreeLng = 8;

    }

}

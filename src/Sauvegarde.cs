using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.CodeDom.Compiler;
using UtilPOP;
using commun;
using HAD;

/// <summary>
/// Gestion des sauvegardes des fichiers d'entrée et de sortie.
/// </summary>
/// 
public class Sauvegarde : QUATEVIAZipLib64
{
		
		string sNomSauvIn;		// Nom à donner au fichier zip pour les inputs
		string sNomSauvOut;		// Nom à donner au fichier zip pour les outputs
		string ParamTrait;		//incorpore le traitement et la date
		TempFileCollection TmpCol;

		string SIGDATIM=string.Empty;
		string SIGCNAM=string.Empty;

		public Sauvegarde()
		{
			TmpCol = new TempFileCollection();
		}
		// Nom du fichier pour le calcul de la signature Datim
		public string sFicSIGDATIM
		{
			get
			{
				return System.Windows.Forms.Application.StartupPath + Constantes.Repertoires.wks + Constantes.Fichiers.ctlVersionSignature;
			}
		}
		/// <summary>
		/// Signature Datim
		/// </summary>
		public string sSngDATIM
		{
			get
			{
				return SIGDATIM;
			}
			set
			{
				SIGDATIM=value;
			}
		}
		/// <summary>
		/// Clé CNAM
		/// </summary>
		public string sSngCNAM
		{
			get
			{
				return SIGCNAM;
			}
			set
			{
				SIGCNAM=value;
			}
		}

		public void MajParam( string sParametres )
		{
			string sdatehr;
			string sNomSauv;
			
			sdatehr=CalcDateHeurTt();

			// The run name is the parameters, a dot and that timestamp. The in and out zip names
			// start with a backslash so they can be appended directly to a folder path.
			sNomSauv = sParametres+"."+ sdatehr;
			// Donne le chemin complet
			sNomSauvIn="\\" + sNomSauv + ".in.zip";
			sNomSauvOut = "\\" + sNomSauv + ".out.zip";

			ParamTrait=sNomSauv;
		
		}

		public void Initialise()
		{
		}

		private string CalcDateHeurTt()
		{
			char[] textsep = new char[2];
			string[] textDay;
			
			DateTime MyNow=System.DateTime.Now;

			textsep[0]='/';
			textsep[1]=':';
			// The short date is split on '/' and ':', so the parts follow the current culture's
			// order and separators. Each part is padded to 2, 2 and 4 digits, then hour, minute
			// and second to 2 digits each, for 14 characters in all.
			textDay = (MyNow.Date).ToString("d").Split(textsep);

			return textDay[0].PadLeft( 2, '0')+textDay[1].PadLeft( 2, '0')+textDay[2].PadLeft( 4, '0') +
				MyNow.Hour.ToString().PadLeft( 2, '0')+MyNow.Minute.ToString().PadLeft( 2, '0')+
				MyNow.Second.ToString().PadLeft( 2, '0');
		}
		


		// Création des deux fichiers de sauvegarde IN et OUT
		public static bool CreeZipSauvegardeInOut(string sDirIn,string sDirOut,string sDirSauv,string nomSauvegardeIn,string nomSauvegardeOut)
		{
			try
			{	
				// If the second archive throws, the first zip is kept, and the method still
				// returns false after the message.
				QUATEVIAZipLib64.ArchiverDossier(sDirIn,sDirSauv +"\\"+ nomSauvegardeIn);
				QUATEVIAZipLib64.ArchiverDossier(sDirOut,sDirSauv +"\\"+ nomSauvegardeOut);

				return true ;

			}
			catch(Exception er) 
			{
				MessageBox.Show("La sauvegarde n'a pas pu être effectuée : le traitement ne peut pas se poursuivre. " +
					"Veuillez relancer le traitement. " +
					"L'erreur est la suivante : " + er.Message,
					"Sauvegarde - Création des fichiers de sauvegarde",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);

				return false;
			}
		}





		// Procédure copiant un fichier dans le répertoire des entrées
		public void AjoutSauvegarde( string sDirIn, string sFicAAj )
		{

			FileInfo oFic = new FileInfo( sFicAAj );

			// Overwrites any file of the same name in the input folder.
			File.Copy(oFic.FullName,sDirIn+'\\'+oFic.Name,true);

		}

		public static bool CreeFichierSignatureDatim( string[] sZipSauvIn, string[] sZipSauvOut )
		{
			
			// This is cleared first so that a failed calculation leaves the shared signature
			// empty.
			Etapes.Traitement.signatureDatim = string.Empty ;

			bool bResu;
			ArrayList stabBorder = new ArrayList();
			string sTmpDir = System.Windows.Forms.Application.StartupPath + "\\wks\\temp2" ;

			string sFicSgn= System.Windows.Forms.Application.StartupPath + "\\wks";
			sFicSgn+="\\sgndatim.ver";

			// The writer is opened before the try, so the signature file is truncated even when
			// the calculation fails.
			StreamWriter oSgn = new StreamWriter( sFicSgn, false, System.Text.Encoding.Default );

			stabBorder.AddRange( sZipSauvIn );
			stabBorder.AddRange( sZipSauvOut );
				
			// ---------
			// Cree le
			// répertoire temporaire s'il n'existe pas
			// ---------
			if ( !Directory.Exists( sTmpDir ) )
			{

				Directory.CreateDirectory( sTmpDir );
			}

			try
			{
				//---------
				// Copie les archives dans le répertoire temporaire "temp2"
				//---------
				for ( int i=0; i<stabBorder.Count; i++)
				{
					// Découpe le fullname et ne récupère que le nom
					// du fichier
					string[] sFile = stabBorder[i].ToString().Split( '\\' );
					string sNom = sFile[sFile.Length-1];

					// Ne pas ajouter le fichier d'erreur
					if (!((sNom.EndsWith(".err.txt")) || (sNom.EndsWith(".dif.txt")) || (sNom.EndsWith(".log.txt"))))
					{
						// No overwrite is allowed here: a name present in both lists, or left there
						// by an earlier run, throws, and the finally below still cleans up.
						File.Copy( stabBorder[i].ToString(), sTmpDir+"\\"+sNom );
					}
				}

				//---------
				// Calcule le CRC à partir de tous les fichiers du répertoire temporaire
				//---------
				string[] sTabBorder = Directory.GetFiles( sTmpDir );

				Etapes.Traitement.signatureDatim =  ControlIntegrite.CalculVersion( sTabBorder );
				string CNAM = Routines.CalcCtlCNAM();

				// écriture de la signature dans le fichier d'échanges uniquement
				// ne pas toucher à la signature du datim
				oSgn.WriteLine( Etapes.Traitement.signatureDatim );
				oSgn.WriteLine( CNAM );
				bResu=true;
			}
			catch( Exception ojet ) 
			{
				MessageBox.Show("Problème dans le calcul de la signature Datim"+Environment.NewLine+ojet.Message,
					"Création de la signature Datim",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				bResu=false;
			}
			finally
			{

				// Fermeture du fichier signature Datim
				oSgn.Close();

				// The temp folder is emptied and removed on every path. Directory.Delete is not
				// recursive, so it throws if the folder holds subfolders.
				DirectoryInfo diSource = new DirectoryInfo( sTmpDir );
				FileInfo[] stFiles;
				stFiles=diSource.GetFiles( "*.*" );
				// Efface tous les fichiers du répertoire "temp2"
				foreach(FileInfo f in stFiles) f.Delete();

				// Efface le répertoire "temp2"
				Directory.Delete(sTmpDir);
			}
			return bResu;

		}


		public void Dispose()
		{

			sNomSauvIn=null;
			sNomSauvOut=null;
			TmpCol.Delete();

		}
	}

/*
 * Main window of the HAD front end. It gathers an RPSS file, an ANO-HOSP file, optional HOSP-PMSI
 * and drug files, a DGF or OQN status, a year and a period, then drives one Etapes.Traitement
 * through a fixed chain of steps when Lancer is clicked. Each step's result is checked in turn,
 * and the first failure ends the click, with a warning from Arret or, for the later steps, a
 * message of their own. Exporter uses its own Traitement to copy a finished run's export file to a
 * chosen folder. All Visualisation items share one handler that turns the clicked item's position
 * into a key, and bTraitementLance tells that handler whether Lancer got past setup.
 */
using System;
using System.Windows.Forms;
using Constantes;

namespace HAD
{
	/// <summary>
	/// Fenêtre principale : fichiers en entrée, lancement du traitement, export et fichiers annexes.
	/// </summary>
	public class Principal : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuVisualisation;
		private System.Windows.Forms.MenuItem mnuErrBloq;
		private System.Windows.Forms.MenuItem mnuErrNonBloq;
		private System.Windows.Forms.MenuItem mnuDiff;
		private System.Windows.Forms.MenuItem mnuLog;
		private System.Windows.Forms.MenuItem mnuChainageLog;
		private System.Windows.Forms.MenuItem mnuChainageErr;
		private System.Windows.Forms.MenuItem mnuCtlLog;
		private System.Windows.Forms.MenuItem mnuLigErrLog;
		private System.Windows.Forms.MenuItem mnuAide;
		private System.Windows.Forms.MenuItem mnuManuel;
		private System.Windows.Forms.MenuItem mnuApropos;
		private System.Windows.Forms.Label lbRPSS;
		private System.Windows.Forms.TextBox txtRPSS;
		private System.Windows.Forms.Label lbAno;
		private System.Windows.Forms.TextBox txtAno;
		private System.Windows.Forms.Label lbHosp;
		private System.Windows.Forms.TextBox txtHosp;
		private System.Windows.Forms.Label lbMed;
		private System.Windows.Forms.TextBox txtMed;
		private System.Windows.Forms.GroupBox gbStatut;
		private System.Windows.Forms.RadioButton rbDGF;
		private System.Windows.Forms.RadioButton rbOQN;
		private System.Windows.Forms.Label lbAnnee;
		private System.Windows.Forms.TextBox txtAnnee;
		private System.Windows.Forms.Label lbPeriode;
		private System.Windows.Forms.ComboBox cbPeriode;
		private System.Windows.Forms.Button btnLancer;
		private System.Windows.Forms.Label lbExport;
		private System.Windows.Forms.TextBox txtExport;
		private System.Windows.Forms.Button btnExporter;
		private System.ComponentModel.Container components = null;

		// Clés de paprica.ini des fichiers annexes, dans l'ordre du menu Visualisation
		private static readonly string[] clesLog = { "FicErrBloq", "FicErrNonBloq", "FicDiff", "FicLog", "FicanoLog", "FicanoErr", "FicCtlLog", "FicLigErrLog" };
		/// <summary>
		/// Set to true only in btnLancer_Click, right after iniPaprica, and never reset, so it
		/// stays true even if a later step fails. The tests show that LogClick answers most keys
		/// with an "Aucun traitement lancé" message while this is false, but opens the RPSS
		/// error-line log either way.
		/// </summary>
		private bool bTraitementLance = false;

		public Principal() // Constructeur
		{
			InitializeComponent();
		}

		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Application.Run blocks until this form closes; WinForms needs the STAThread
			// attribute above.
			Application.Run(new Principal());
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Méthode Dispose substituée pour nettoyer la liste des composants.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuVisualisation = new System.Windows.Forms.MenuItem();
			this.mnuErrBloq = new System.Windows.Forms.MenuItem();
			this.mnuErrNonBloq = new System.Windows.Forms.MenuItem();
			this.mnuDiff = new System.Windows.Forms.MenuItem();
			this.mnuLog = new System.Windows.Forms.MenuItem();
			this.mnuChainageLog = new System.Windows.Forms.MenuItem();
			this.mnuChainageErr = new System.Windows.Forms.MenuItem();
			this.mnuCtlLog = new System.Windows.Forms.MenuItem();
			this.mnuLigErrLog = new System.Windows.Forms.MenuItem();
			this.mnuAide = new System.Windows.Forms.MenuItem();
			this.mnuManuel = new System.Windows.Forms.MenuItem();
			this.mnuApropos = new System.Windows.Forms.MenuItem();
			this.lbRPSS = new System.Windows.Forms.Label();
			this.txtRPSS = new System.Windows.Forms.TextBox();
			this.lbAno = new System.Windows.Forms.Label();
			this.txtAno = new System.Windows.Forms.TextBox();
			this.lbHosp = new System.Windows.Forms.Label();
			this.txtHosp = new System.Windows.Forms.TextBox();
			this.lbMed = new System.Windows.Forms.Label();
			this.txtMed = new System.Windows.Forms.TextBox();
			this.gbStatut = new System.Windows.Forms.GroupBox();
			this.rbDGF = new System.Windows.Forms.RadioButton();
			this.rbOQN = new System.Windows.Forms.RadioButton();
			this.lbAnnee = new System.Windows.Forms.Label();
			this.txtAnnee = new System.Windows.Forms.TextBox();
			this.lbPeriode = new System.Windows.Forms.Label();
			this.cbPeriode = new System.Windows.Forms.ComboBox();
			this.btnLancer = new System.Windows.Forms.Button();
			this.lbExport = new System.Windows.Forms.Label();
			this.txtExport = new System.Windows.Forms.TextBox();
			this.btnExporter = new System.Windows.Forms.Button();
			this.gbStatut.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuVisualisation,
																					  this.mnuAide});
			// 
			// mnuVisualisation
			// 
			this.mnuVisualisation.Index = 0;
			this.mnuVisualisation.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.mnuErrBloq,
																							 this.mnuErrNonBloq,
																							 this.mnuDiff,
																							 this.mnuLog,
																							 this.mnuChainageLog,
																							 this.mnuChainageErr,
																							 this.mnuCtlLog,
																							 this.mnuLigErrLog});
			this.mnuVisualisation.Text = "&Visualisation";
			// 
			// mnuErrBloq
			// 
			this.mnuErrBloq.Index = 0;
			this.mnuErrBloq.Text = "Erreurs &bloquantes";
			this.mnuErrBloq.Click += new System.EventHandler(this.mnuFichierAnnexe_Click);
			// 
			// mnuErrNonBloq
			// 
			this.mnuErrNonBloq.Index = 1;
			this.mnuErrNonBloq.Text = "Erreurs &non bloquantes";
			this.mnuErrNonBloq.Click += new System.EventHandler(this.mnuFichierAnnexe_Click);
			// 
			// mnuDiff
			// 
			this.mnuDiff.Index = 2;
			this.mnuDiff.Text = "&Différences";
			this.mnuDiff.Click += new System.EventHandler(this.mnuFichierAnnexe_Click);
			// 
			// mnuLog
			// 
			this.mnuLog.Index = 3;
			this.mnuLog.Text = "&Compte rendu du traitement";
			this.mnuLog.Click += new System.EventHandler(this.mnuFichierAnnexe_Click);
			// 
			// mnuChainageLog
			// 
			this.mnuChainageLog.Index = 4;
			this.mnuChainageLog.Text = "Compte rendu du c&hainage";
			this.mnuChainageLog.Click += new System.EventHandler(this.mnuFichierAnnexe_Click);
			// 
			// mnuChainageErr
			// 
			this.mnuChainageErr.Index = 5;
			this.mnuChainageErr.Text = "&Erreurs de chainage";
			this.mnuChainageErr.Click += new System.EventHandler(this.mnuFichierAnnexe_Click);
			// 
			// mnuCtlLog
			// 
			this.mnuCtlLog.Index = 6;
			this.mnuCtlLog.Text = "Contrôle de l'&enchaînement des RPSS";
			this.mnuCtlLog.Click += new System.EventHandler(this.mnuFichierAnnexe_Click);
			// 
			// mnuLigErrLog
			// 
			this.mnuLigErrLog.Index = 7;
			this.mnuLigErrLog.Text = "&Lignes en erreur du fichier RPSS";
			this.mnuLigErrLog.Click += new System.EventHandler(this.mnuFichierAnnexe_Click);
			// 
			// mnuAide
			// 
			this.mnuAide.Index = 1;
			this.mnuAide.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuManuel,
																					this.mnuApropos});
			this.mnuAide.Text = "&?";
			// 
			// mnuManuel
			// 
			this.mnuManuel.Index = 0;
			this.mnuManuel.Text = "&Manuel utilisateur";
			this.mnuManuel.Click += new System.EventHandler(this.mnuManuel_Click);
			// 
			// mnuApropos
			// 
			this.mnuApropos.Index = 1;
			this.mnuApropos.Text = "&A propos";
			this.mnuApropos.Click += new System.EventHandler(this.mnuApropos_Click);
			// 
			// lbRPSS
			// 
			this.lbRPSS.Location = new System.Drawing.Point(16, 18);
			this.lbRPSS.Name = "lbRPSS";
			this.lbRPSS.Size = new System.Drawing.Size(184, 16);
			this.lbRPSS.TabIndex = 0;
			this.lbRPSS.Text = "Fichier RPSS :";
			// 
			// txtRPSS
			// 
			this.txtRPSS.Location = new System.Drawing.Point(208, 16);
			this.txtRPSS.Name = "txtRPSS";
			this.txtRPSS.Size = new System.Drawing.Size(352, 20);
			this.txtRPSS.TabIndex = 1;
			this.txtRPSS.Text = "";
			// 
			// lbAno
			// 
			this.lbAno.Location = new System.Drawing.Point(16, 50);
			this.lbAno.Name = "lbAno";
			this.lbAno.Size = new System.Drawing.Size(184, 16);
			this.lbAno.TabIndex = 2;
			this.lbAno.Text = "Fichier ANO-HOSP :";
			// 
			// txtAno
			// 
			this.txtAno.Location = new System.Drawing.Point(208, 48);
			this.txtAno.Name = "txtAno";
			this.txtAno.Size = new System.Drawing.Size(352, 20);
			this.txtAno.TabIndex = 3;
			this.txtAno.Text = "";
			// 
			// lbHosp
			// 
			this.lbHosp.Location = new System.Drawing.Point(16, 82);
			this.lbHosp.Name = "lbHosp";
			this.lbHosp.Size = new System.Drawing.Size(184, 16);
			this.lbHosp.TabIndex = 4;
			this.lbHosp.Text = "Fichier HOSP-PMSI (facultatif) :";
			// 
			// txtHosp
			// 
			this.txtHosp.Location = new System.Drawing.Point(208, 80);
			this.txtHosp.Name = "txtHosp";
			this.txtHosp.Size = new System.Drawing.Size(352, 20);
			this.txtHosp.TabIndex = 5;
			this.txtHosp.Text = "";
			// 
			// lbMed
			// 
			this.lbMed.Location = new System.Drawing.Point(16, 114);
			this.lbMed.Name = "lbMed";
			this.lbMed.Size = new System.Drawing.Size(184, 16);
			this.lbMed.TabIndex = 6;
			this.lbMed.Text = "Fichier médicaments (facultatif) :";
			// 
			// txtMed
			// 
			this.txtMed.Location = new System.Drawing.Point(208, 112);
			this.txtMed.Name = "txtMed";
			this.txtMed.Size = new System.Drawing.Size(352, 20);
			this.txtMed.TabIndex = 7;
			this.txtMed.Text = "";
			// 
			// gbStatut
			// 
			this.gbStatut.Controls.Add(this.rbDGF);
			this.gbStatut.Controls.Add(this.rbOQN);
			this.gbStatut.Location = new System.Drawing.Point(16, 144);
			this.gbStatut.Name = "gbStatut";
			this.gbStatut.Size = new System.Drawing.Size(184, 48);
			this.gbStatut.TabIndex = 8;
			this.gbStatut.TabStop = false;
			this.gbStatut.Text = "Statut";
			// 
			// rbDGF
			// 
			this.rbDGF.Checked = true;
			this.rbDGF.Location = new System.Drawing.Point(16, 20);
			this.rbDGF.Name = "rbDGF";
			this.rbDGF.Size = new System.Drawing.Size(64, 20);
			this.rbDGF.TabIndex = 0;
			this.rbDGF.TabStop = true;
			this.rbDGF.Text = "DGF";
			// 
			// rbOQN
			// 
			this.rbOQN.Location = new System.Drawing.Point(96, 20);
			this.rbOQN.Name = "rbOQN";
			this.rbOQN.Size = new System.Drawing.Size(64, 20);
			this.rbOQN.TabIndex = 1;
			this.rbOQN.Text = "OQN";
			// 
			// lbAnnee
			// 
			this.lbAnnee.Location = new System.Drawing.Point(216, 164);
			this.lbAnnee.Name = "lbAnnee";
			this.lbAnnee.Size = new System.Drawing.Size(48, 16);
			this.lbAnnee.TabIndex = 9;
			this.lbAnnee.Text = "Année :";
			// 
			// txtAnnee
			// 
			this.txtAnnee.Location = new System.Drawing.Point(264, 162);
			this.txtAnnee.MaxLength = 4;
			this.txtAnnee.Name = "txtAnnee";
			this.txtAnnee.Size = new System.Drawing.Size(56, 20);
			this.txtAnnee.TabIndex = 10;
			this.txtAnnee.Text = "";
			// 
			// lbPeriode
			// 
			this.lbPeriode.Location = new System.Drawing.Point(336, 164);
			this.lbPeriode.Name = "lbPeriode";
			this.lbPeriode.Size = new System.Drawing.Size(56, 16);
			this.lbPeriode.TabIndex = 11;
			this.lbPeriode.Text = "Période :";
			// 
			// cbPeriode
			// 
			this.cbPeriode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPeriode.Location = new System.Drawing.Point(400, 162);
			this.cbPeriode.Name = "cbPeriode";
			this.cbPeriode.Size = new System.Drawing.Size(160, 21);
			this.cbPeriode.TabIndex = 12;
			// 
			// btnLancer
			// 
			this.btnLancer.Location = new System.Drawing.Point(472, 208);
			this.btnLancer.Name = "btnLancer";
			this.btnLancer.Size = new System.Drawing.Size(88, 24);
			this.btnLancer.TabIndex = 13;
			this.btnLancer.Text = "Lancer";
			this.btnLancer.Click += new System.EventHandler(this.btnLancer_Click);
			// 
			// lbExport
			// 
			this.lbExport.Location = new System.Drawing.Point(16, 258);
			this.lbExport.Name = "lbExport";
			this.lbExport.Size = new System.Drawing.Size(184, 16);
			this.lbExport.TabIndex = 14;
			this.lbExport.Text = "Répertoire d'export :";
			// 
			// txtExport
			// 
			this.txtExport.Location = new System.Drawing.Point(208, 256);
			this.txtExport.Name = "txtExport";
			this.txtExport.Size = new System.Drawing.Size(352, 20);
			this.txtExport.TabIndex = 15;
			this.txtExport.Text = "";
			// 
			// btnExporter
			// 
			this.btnExporter.Location = new System.Drawing.Point(472, 288);
			this.btnExporter.Name = "btnExporter";
			this.btnExporter.Size = new System.Drawing.Size(88, 24);
			this.btnExporter.TabIndex = 16;
			this.btnExporter.Text = "Exporter";
			this.btnExporter.Click += new System.EventHandler(this.btnExporter_Click);
			// 
			// Principal
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 328);
			this.Controls.Add(this.btnExporter);
			this.Controls.Add(this.txtExport);
			this.Controls.Add(this.lbExport);
			this.Controls.Add(this.btnLancer);
			this.Controls.Add(this.cbPeriode);
			this.Controls.Add(this.lbPeriode);
			this.Controls.Add(this.txtAnnee);
			this.Controls.Add(this.lbAnnee);
			this.Controls.Add(this.gbStatut);
			this.Controls.Add(this.txtMed);
			this.Controls.Add(this.lbMed);
			this.Controls.Add(this.txtHosp);
			this.Controls.Add(this.lbHosp);
			this.Controls.Add(this.txtAno);
			this.Controls.Add(this.lbAno);
			this.Controls.Add(this.txtRPSS);
			this.Controls.Add(this.lbRPSS);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "Principal";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "PAPRICA";
			this.Load += new System.EventHandler(this.Principal_Load);
			this.gbStatut.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Because the period combo is a DropDownList, selecting index 0 here means SelectedIndex
		/// is never -1 afterwards, so btnLancer_Click always gets a period of at least 1.
		/// </summary>
		private void Principal_Load(object sender, System.EventArgs e)
		{
			this.cbPeriode.Items.AddRange(Globales.mois);
			this.cbPeriode.SelectedIndex = 0;
		}

		// Arrêt du traitement : l'utilisateur en est averti
		private void Arret(string sMessage)
		{
			// This only shows the warning; every caller returns right after it to actually stop.
			MessageBox.Show(sMessage, "Traitement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void btnLancer_Click(object sender, System.EventArgs e)
		{
			// Only the RPSS path is required here; the ANO-HOSP, HOSP-PMSI and drug paths are
			// passed on even when empty.
			if (txtRPSS.Text == "")
			{
				MessageBox.Show(Messages.Etapes.renseignerFichierRPSS, Messages.Etapes.renseignerFichiers, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			int iAnnee;
			// Both the length test and TryParse must pass: "2015" gives iAnnee 2015, while "15" or
			// "20a5" stop here. MaxLength 4 only limits typing, not short input.
			if (txtAnnee.Text.Length != 4 || !int.TryParse(txtAnnee.Text, out iAnnee))
			{
				Arret("Veuillez renseigner l'année sur quatre chiffres");
				return;
			}

			// A new Traitement is made per click. Work directories are created and the previous
			// run's files are removed before the RPSS is even checked, so a rejected file still
			// leaves earlier results deleted.
			Etapes.Traitement oTraitement = new Etapes.Traitement();
			oTraitement.CreationRepertoiresTravail();
			oTraitement.SuppressionFichiersTraitementPrecedent();

			if (!oTraitement.ControleFormatFichierRPSS(txtRPSS.Text))
			{
				Arret("Le format du fichier RPSS n'est pas accepté (formats acceptés : " + String.Join(", ", Globales.formatsAcceptes) + ")");
				return;
			}
			// The tests show that this call writes the RPSS FINESS into paprica.ini, and that it
			// differs by status. The read at the next step depends on it having run first.
			if (!oTraitement.RechercheFinessFichierRPSS(txtRPSS.Text, rbDGF.Checked, rbOQN.Checked))
			{
				Arret("Le numéro FINESS du fichier RPSS n'est pas valide");
				return;
			}

			string sFiness = Routines.RecuperationFinessDansFichierIni(Application.StartupPath);
			// The period is one-based. For example, FINESS 750000001, year 2015 and the third
			// combo entry (SelectedIndex 2) give sNomTt "750000001.2015.3". The name is also
			// stored in the static nomFicExport, which other Traitement instances can see.
			int iPeriode = cbPeriode.SelectedIndex + 1;
			string sNomTt = sFiness + "." + txtAnnee.Text + "." + iPeriode;
			Etapes.Traitement.nomFicExport = sNomTt;
			oTraitement.g_FicRs = txtRPSS.Text;
			oTraitement.g_Ano = txtAno.Text;
			oTraitement.g_Hosp = txtHosp.Text;
			// The mode is 2 when a HOSP-PMSI file is given and 1 otherwise; it is passed to both
			// iniPaprica and FinTrait.
			int iTt = txtHosp.Text != "" ? 2 : 1;

			// The same sorted-file path goes to iniPaprica, ControlRpss and AppelPAPRICA. The
			// tests show CreaFicTriEntree produces the file at this path.
			string sFicTri = Application.StartupPath + Repertoires.wks + @"\fic_entree.srt";
			oTraitement.iniPaprica(txtRPSS.Text, sFicTri, iTt, sNomTt);
			bTraitementLance = true;

			// Only -1, a blocking record, stops here. The tests show that other values count
			// non-blocking records, such as a stay outside the period.
			if (oTraitement.CreaFicEpur(txtRPSS.Text, sFiness, rbDGF.Checked, rbOQN.Checked, iPeriode, iAnnee) == -1)
			{
				Arret("Le fichier RPSS contient des enregistrements bloquants : voir Visualisation, Lignes en erreur du fichier RPSS");
				return;
			}
			// An empty string from the sort step means no sorted file was produced.
			if (oTraitement.CreaFicTriEntree() == "")
			{
				Arret("Le tri du fichier RPSS n'a pas abouti");
				return;
			}
			// Only 99 counts as failure; any other return value lets the run go on.
			if (oTraitement.ControlRpss(sFicTri, sNomTt) == 99)
			{
				Arret("Le contrôle de l'enchaînement des RPSS n'a pas abouti");
				return;
			}
			// This step takes the zero-based combo index, whereas CreaFicEpur above takes the
			// one-based iPeriode. For the third period, that is 2 here and 3 there.
			if (!oTraitement.AppelPAPRICA(sFicTri, cbPeriode.SelectedIndex, txtAnnee.Text))
			{
				Arret("La génération du fichier RAPSS n'a pas abouti");
				return;
			}

			// Les étapes suivantes avertissent elles-mêmes l'utilisateur d'un arrêt
			if (!oTraitement.CreaAnoPmsi() || !oTraitement.CreaRhaChain(sNomTt)
				|| !oTraitement.TraiteFichiersComplementaires(sNomTt, txtMed.Text, sFiness, txtAnnee.Text, iPeriode.ToString()))
				return;
			// Because || short-circuits, a false from CreaAnoPmsi skips CreaRhaChain and the rest.
			// The save runs only when all three steps return true.
			oTraitement.AppelSauvegarde();
			// signatureDatim is read from the static field at this moment. The tests check that it
			// matches the first line of the signature file that Sauvegarde writes.
			if (!oTraitement.FinTrait(sNomTt, iTt)
				|| !oTraitement.CreaZipEpop2(sNomTt, rbDGF.Checked, rbOQN.Checked, Etapes.Traitement.signatureDatim))
				return;
			// This runs only when both FinTrait and CreaZipEpop2 return true.
			oTraitement.SupprFinTrait();

			MessageBox.Show("Le traitement " + sNomTt + " est terminé", NomMessage.finTraitement, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// This does not depend on this form's run state: it builds a separate Traitement and takes
		/// the run name from Routines.RecupNomFicTt.
		/// </summary>
		private void btnExporter_Click(object sender, System.EventArgs e)
		{
			if (txtExport.Text == "")
			{
				MessageBox.Show("Veuillez renseigner le répertoire d'export", NomMessage.export, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// A false return ends the click without any message from this method.
			if (!Routines.noSaveInInstallDirectory(txtExport.Text))
				return;

			Etapes.Traitement oTraitement = new Etapes.Traitement();
			// There are three outcomes: no export file for that name, a successful copy, or a
			// failed copy. Each gets its own message box.
			if (!oTraitement.VerificationPresenceFichierExport(Application.StartupPath + Repertoires.export, Routines.RecupNomFicTt()))
				MessageBox.Show("Aucun fichier d'export : veuillez lancer un traitement", NomMessage.export, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else if (oTraitement.CopierFichierExport(txtExport.Text, Routines.RecupNomFicTt()))
				MessageBox.Show("Le fichier d'export a été copié dans " + txtExport.Text, NomMessage.export, MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageBox.Show("Le fichier d'export n'a pas pu être copié dans " + txtExport.Text, NomMessage.export, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Relies on each item's Index matching its key's position in clesLog; for example, mnuDiff
		/// has Index 2, which gives "FicDiff". Adding or reordering items requires the same change
		/// in clesLog, since an Index past its end throws.
		/// </summary>
		private void mnuFichierAnnexe_Click(object sender, System.EventArgs e)
		{
			Routines.LogClick(clesLog[((MenuItem)sender).Index], bTraitementLance);
		}

		private void mnuManuel_Click(object sender, System.EventArgs e)
		{
			Routines.AfficheManuel();
		}

		private void mnuApropos_Click(object sender, System.EventArgs e)
		{
			// Shown modally, with this form as owner.
			new Apropos().ShowDialog(this);
		}
	}
}

namespace WorkerGUI
{
	partial class ServiceControllerForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceControllerForm));
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.panelServiceControl = new System.Windows.Forms.TableLayoutPanel();
			this.labelServiceStatus = new System.Windows.Forms.Label();
			this.buttonRestartService = new System.Windows.Forms.Button();
			this.buttonTestConnection = new System.Windows.Forms.Button();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonResetToDefault = new System.Windows.Forms.Button();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.linkLabelOpenLogFolder = new System.Windows.Forms.LinkLabel();
			this.MenuStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripMenuItemFile = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemSettings = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemTestConnection = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemStartStop = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemRestart = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemService = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemFirewallRule = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemOpenFirewallMMC = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemOpenServicesMmc = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemCertMan = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemLogFolder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.labelAppVersion = new ImageLabel();
			this.splitButtonLoadSettings = new SplitButton();
			this.toolStripMenuItemHttpService = new System.Windows.Forms.ToolStripMenuItem();
			this.showStateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.logsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showAclToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showSslCertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tableLayoutPanel1.SuspendLayout();
			this.panelServiceControl.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this.MenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.HelpVisible = false;
			this.propertyGrid.Location = new System.Drawing.Point(14, 39);
			this.propertyGrid.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.propertyGrid.Size = new System.Drawing.Size(706, 378);
			this.propertyGrid.TabIndex = 0;
			this.propertyGrid.ToolbarVisible = false;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.propertyGrid, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.panelServiceControl, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 0, 2);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 25);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(12, 1, 12, 6);
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(734, 486);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// panelServiceControl
			// 
			this.panelServiceControl.AutoSize = true;
			this.panelServiceControl.ColumnCount = 4;
			this.panelServiceControl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.panelServiceControl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.panelServiceControl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.panelServiceControl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.panelServiceControl.Controls.Add(this.labelServiceStatus, 0, 0);
			this.panelServiceControl.Controls.Add(this.buttonRestartService, 3, 0);
			this.panelServiceControl.Controls.Add(this.buttonTestConnection, 2, 0);
			this.panelServiceControl.Controls.Add(this.labelAppVersion, 1, 0);
			this.panelServiceControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelServiceControl.Location = new System.Drawing.Point(14, 3);
			this.panelServiceControl.Margin = new System.Windows.Forms.Padding(2);
			this.panelServiceControl.Name = "panelServiceControl";
			this.panelServiceControl.RowCount = 1;
			this.panelServiceControl.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelServiceControl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
			this.panelServiceControl.Size = new System.Drawing.Size(706, 31);
			this.panelServiceControl.TabIndex = 2;
			// 
			// labelServiceStatus
			// 
			this.labelServiceStatus.AutoSize = true;
			this.labelServiceStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelServiceStatus.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelServiceStatus.Location = new System.Drawing.Point(2, 0);
			this.labelServiceStatus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelServiceStatus.Name = "labelServiceStatus";
			this.labelServiceStatus.Size = new System.Drawing.Size(90, 31);
			this.labelServiceStatus.TabIndex = 4;
			this.labelServiceStatus.Text = "Service Status:";
			this.labelServiceStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonRestartService
			// 
			this.buttonRestartService.AutoSize = true;
			this.buttonRestartService.Location = new System.Drawing.Point(584, 3);
			this.buttonRestartService.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonRestartService.Name = "buttonRestartService";
			this.buttonRestartService.Size = new System.Drawing.Size(120, 25);
			this.buttonRestartService.TabIndex = 3;
			this.buttonRestartService.Text = "Restart Service";
			this.buttonRestartService.UseVisualStyleBackColor = true;
			this.buttonRestartService.Click += new System.EventHandler(this.buttonRestartService_Click);
			// 
			// buttonTestConnection
			// 
			this.buttonTestConnection.AutoSize = true;
			this.buttonTestConnection.Location = new System.Drawing.Point(459, 3);
			this.buttonTestConnection.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonTestConnection.Name = "buttonTestConnection";
			this.buttonTestConnection.Size = new System.Drawing.Size(121, 25);
			this.buttonTestConnection.TabIndex = 8;
			this.buttonTestConnection.Text = "Test Connection";
			this.buttonTestConnection.UseVisualStyleBackColor = true;
			this.buttonTestConnection.Click += new System.EventHandler(this.buttonTestConnection_Click);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.ColumnCount = 6;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.buttonClose, 5, 0);
			this.tableLayoutPanel2.Controls.Add(this.buttonApply, 4, 0);
			this.tableLayoutPanel2.Controls.Add(this.buttonResetToDefault, 3, 0);
			this.tableLayoutPanel2.Controls.Add(this.splitButtonLoadSettings, 0, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(14, 446);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(706, 31);
			this.tableLayoutPanel2.TabIndex = 1;
			// 
			// buttonClose
			// 
			this.buttonClose.AutoSize = true;
			this.buttonClose.Location = new System.Drawing.Point(629, 3);
			this.buttonClose.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 25);
			this.buttonClose.TabIndex = 0;
			this.buttonClose.Text = "Exit";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonApply
			// 
			this.buttonApply.AutoSize = true;
			this.buttonApply.Location = new System.Drawing.Point(505, 3);
			this.buttonApply.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(120, 25);
			this.buttonApply.TabIndex = 1;
			this.buttonApply.Text = "Save Settings";
			this.buttonApply.UseVisualStyleBackColor = true;
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonResetToDefault
			// 
			this.buttonResetToDefault.AutoSize = true;
			this.buttonResetToDefault.Location = new System.Drawing.Point(381, 3);
			this.buttonResetToDefault.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonResetToDefault.Name = "buttonResetToDefault";
			this.buttonResetToDefault.Size = new System.Drawing.Size(120, 25);
			this.buttonResetToDefault.TabIndex = 2;
			this.buttonResetToDefault.Text = "Default Settings";
			this.buttonResetToDefault.UseVisualStyleBackColor = true;
			this.buttonResetToDefault.Visible = false;
			this.buttonResetToDefault.Click += new System.EventHandler(this.OnResetSettingsToDefault);
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.AutoSize = true;
			this.tableLayoutPanel4.ColumnCount = 2;
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel4.Controls.Add(this.linkLabelOpenLogFolder, 0, 0);
			this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel4.Location = new System.Drawing.Point(14, 422);
			this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			this.tableLayoutPanel4.RowCount = 2;
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.Size = new System.Drawing.Size(706, 19);
			this.tableLayoutPanel4.TabIndex = 3;
			// 
			// linkLabelOpenLogFolder
			// 
			this.linkLabelOpenLogFolder.AutoSize = true;
			this.tableLayoutPanel4.SetColumnSpan(this.linkLabelOpenLogFolder, 2);
			this.linkLabelOpenLogFolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.linkLabelOpenLogFolder.Location = new System.Drawing.Point(2, 2);
			this.linkLabelOpenLogFolder.Margin = new System.Windows.Forms.Padding(2);
			this.linkLabelOpenLogFolder.Name = "linkLabelOpenLogFolder";
			this.linkLabelOpenLogFolder.Size = new System.Drawing.Size(702, 15);
			this.linkLabelOpenLogFolder.TabIndex = 2;
			this.linkLabelOpenLogFolder.TabStop = true;
			this.linkLabelOpenLogFolder.Text = "_Open log folder...";
			this.linkLabelOpenLogFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabelOpenLogFolder.Visible = false;
			this.linkLabelOpenLogFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelOpenLogFolder_LinkClicked);
			// 
			// MenuStrip
			// 
			this.MenuStrip.AutoSize = false;
			this.MenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemFile,
			this.toolStripMenuItem8,
			this.toolStripMenuItemService,
			this.toolStripMenuItem4});
			this.MenuStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.MenuStrip.Location = new System.Drawing.Point(0, 0);
			this.MenuStrip.Name = "MenuStrip";
			this.MenuStrip.Size = new System.Drawing.Size(734, 22);
			this.MenuStrip.TabIndex = 5;
			this.MenuStrip.Text = "toolStrip1";
			// 
			// toolStripMenuItemFile
			// 
			this.toolStripMenuItemFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripMenuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemSave,
			this.toolStripSeparator1,
			this.toolStripMenuItemLoad,
			this.toolStripMenuItem6,
			this.toolStripSeparator3,
			this.toolStripMenuItemSettings,
			this.toolStripSeparator5,
			this.toolStripMenuItemExit});
			this.toolStripMenuItemFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemFile.Image")));
			this.toolStripMenuItemFile.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripMenuItemFile.Name = "toolStripMenuItemFile";
			this.toolStripMenuItemFile.Size = new System.Drawing.Size(37, 19);
			this.toolStripMenuItemFile.Text = "File";
			// 
			// toolStripMenuItemSave
			// 
			this.toolStripMenuItemSave.Name = "toolStripMenuItemSave";
			this.toolStripMenuItemSave.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemSave.Text = "Save Settings...";
			this.toolStripMenuItemSave.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(205, 6);
			// 
			// toolStripMenuItemLoad
			// 
			this.toolStripMenuItemLoad.Name = "toolStripMenuItemLoad";
			this.toolStripMenuItemLoad.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemLoad.Text = "Import Settings...";
			this.toolStripMenuItemLoad.Click += new System.EventHandler(this.OnImportConfigSettings);
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			this.toolStripMenuItem6.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItem6.Text = "Export Settings...";
			this.toolStripMenuItem6.Click += new System.EventHandler(this.OnExportConfigSetting);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(205, 6);
			// 
			// toolStripMenuItemSettings
			// 
			this.toolStripMenuItemSettings.Name = "toolStripMenuItemSettings";
			this.toolStripMenuItemSettings.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemSettings.Text = "Restore Default Settings...";
			this.toolStripMenuItemSettings.Click += new System.EventHandler(this.OnResetSettingsToDefault);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(205, 6);
			// 
			// toolStripMenuItemExit
			// 
			this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
			this.toolStripMenuItemExit.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemExit.Text = "Exit";
			this.toolStripMenuItemExit.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// toolStripMenuItem8
			// 
			this.toolStripMenuItem8.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripMenuItem8.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemTestConnection,
			this.toolStripSeparator4,
			this.toolStripMenuItemStartStop,
			this.toolStripMenuItemRestart});
			this.toolStripMenuItem8.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem8.Image")));
			this.toolStripMenuItem8.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripMenuItem8.Name = "toolStripMenuItem8";
			this.toolStripMenuItem8.Size = new System.Drawing.Size(56, 19);
			this.toolStripMenuItem8.Text = "Service";
			// 
			// toolStripMenuItemTestConnection
			// 
			this.toolStripMenuItemTestConnection.Name = "toolStripMenuItemTestConnection";
			this.toolStripMenuItemTestConnection.Size = new System.Drawing.Size(159, 22);
			this.toolStripMenuItemTestConnection.Text = "Test Connection";
			this.toolStripMenuItemTestConnection.Click += new System.EventHandler(this.buttonTestConnection_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(156, 6);
			// 
			// toolStripMenuItemStartStop
			// 
			this.toolStripMenuItemStartStop.Name = "toolStripMenuItemStartStop";
			this.toolStripMenuItemStartStop.Size = new System.Drawing.Size(159, 22);
			this.toolStripMenuItemStartStop.Text = "Start/Stop";
			this.toolStripMenuItemStartStop.Click += new System.EventHandler(this.toolStripMenuItemStartStop_Click);
			// 
			// toolStripMenuItemRestart
			// 
			this.toolStripMenuItemRestart.Name = "toolStripMenuItemRestart";
			this.toolStripMenuItemRestart.Size = new System.Drawing.Size(159, 22);
			this.toolStripMenuItemRestart.Text = "Restart";
			this.toolStripMenuItemRestart.Click += new System.EventHandler(this.buttonRestartService_Click);
			// 
			// toolStripMenuItemService
			// 
			this.toolStripMenuItemService.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripMenuItemService.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemFirewallRule,
			this.toolStripSeparator7,
			this.toolStripMenuItemOpenFirewallMMC,
			this.toolStripMenuItemOpenServicesMmc,
			this.toolStripSeparator2,
			this.toolStripMenuItemCertMan});
			this.toolStripMenuItemService.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemService.Image")));
			this.toolStripMenuItemService.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripMenuItemService.Name = "toolStripMenuItemService";
			this.toolStripMenuItemService.Size = new System.Drawing.Size(46, 19);
			this.toolStripMenuItemService.Text = "Tools";
			// 
			// toolStripMenuItemFirewallRule
			// 
			this.toolStripMenuItemFirewallRule.Name = "toolStripMenuItemFirewallRule";
			this.toolStripMenuItemFirewallRule.Size = new System.Drawing.Size(200, 22);
			this.toolStripMenuItemFirewallRule.Text = "Manage Firewall Rule";
			this.toolStripMenuItemFirewallRule.Click += new System.EventHandler(this.toolStripMenuItemFirewallRule_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(197, 6);
			// 
			// toolStripMenuItemOpenFirewallMMC
			// 
			this.toolStripMenuItemOpenFirewallMMC.Name = "toolStripMenuItemOpenFirewallMMC";
			this.toolStripMenuItemOpenFirewallMMC.Size = new System.Drawing.Size(200, 22);
			this.toolStripMenuItemOpenFirewallMMC.Text = "Open Windows Firewall";
			this.toolStripMenuItemOpenFirewallMMC.Click += new System.EventHandler(this.toolStripMenuItemOpenFirewallMMC_Click);
			// 
			// toolStripMenuItemOpenServicesMmc
			// 
			this.toolStripMenuItemOpenServicesMmc.Name = "toolStripMenuItemOpenServicesMmc";
			this.toolStripMenuItemOpenServicesMmc.Size = new System.Drawing.Size(200, 22);
			this.toolStripMenuItemOpenServicesMmc.Text = "Open Windows Services";
			this.toolStripMenuItemOpenServicesMmc.Click += new System.EventHandler(this.toolStripMenuItemOpenServicesMMC_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(197, 6);
			// 
			// toolStripMenuItemCertMan
			// 
			this.toolStripMenuItemCertMan.Name = "toolStripMenuItemCertMan";
			this.toolStripMenuItemCertMan.Size = new System.Drawing.Size(200, 22);
			this.toolStripMenuItemCertMan.Text = "Certificate Manager";
			this.toolStripMenuItemCertMan.Click += new System.EventHandler(this.toolStripMenuItemCertMan_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripMenuItem4.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemHelp,
			this.toolStripMenuItemLogFolder,
			this.toolStripMenuItemHttpService,
			this.toolStripSeparator6,
			this.toolStripMenuItemAbout});
			this.toolStripMenuItem4.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem4.Image")));
			this.toolStripMenuItem4.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(44, 19);
			this.toolStripMenuItem4.Text = "Help";
			// 
			// toolStripMenuItemHelp
			// 
			this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
			this.toolStripMenuItemHelp.Size = new System.Drawing.Size(180, 22);
			this.toolStripMenuItemHelp.Text = "Help";
			this.toolStripMenuItemHelp.Click += new System.EventHandler(this.toolStripMenuItemHelp_Click);
			// 
			// toolStripMenuItemLogFolder
			// 
			this.toolStripMenuItemLogFolder.Name = "toolStripMenuItemLogFolder";
			this.toolStripMenuItemLogFolder.Size = new System.Drawing.Size(180, 22);
			this.toolStripMenuItemLogFolder.Text = "Logs Folder";
			this.toolStripMenuItemLogFolder.Click += new System.EventHandler(this.toolStripMenuItemLogFolder_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(177, 6);
			// 
			// toolStripMenuItemAbout
			// 
			this.toolStripMenuItemAbout.Name = "toolStripMenuItemAbout";
			this.toolStripMenuItemAbout.Size = new System.Drawing.Size(180, 22);
			this.toolStripMenuItemAbout.Text = "About";
			this.toolStripMenuItemAbout.Click += new System.EventHandler(this.toolStripMenuItemAbout_Click);
			// 
			// labelAppVersion
			// 
			this.labelAppVersion.AutoSize = true;
			this.labelAppVersion.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelAppVersion.Image = Resources.OK_16;
			this.labelAppVersion.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelAppVersion.Location = new System.Drawing.Point(96, 2);
			this.labelAppVersion.Margin = new System.Windows.Forms.Padding(2);
			this.labelAppVersion.Name = "labelAppVersion";
			this.labelAppVersion.Padding = new System.Windows.Forms.Padding(16, 0, 0, 0);
			this.labelAppVersion.Size = new System.Drawing.Size(66, 27);
			this.labelAppVersion.TabIndex = 0;
			this.labelAppVersion.Text = "_Disable";
			this.labelAppVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// splitButtonLoadSettings
			// 
			this.splitButtonLoadSettings.AutoSize = true;
			this.splitButtonLoadSettings.ComboBoxMode = false;
			this.splitButtonLoadSettings.Location = new System.Drawing.Point(2, 3);
			this.splitButtonLoadSettings.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.splitButtonLoadSettings.Name = "splitButtonLoadSettings";
			this.splitButtonLoadSettings.Size = new System.Drawing.Size(120, 25);
			this.splitButtonLoadSettings.TabIndex = 3;
			this.splitButtonLoadSettings.Text = "Load Settings";
			this.splitButtonLoadSettings.UseVisualStyleBackColor = true;
			this.splitButtonLoadSettings.Visible = false;
			this.splitButtonLoadSettings.Click += new System.EventHandler(this.OnImportConfigSettings);
			// 
			// toolStripMenuItemHttpService
			// 
			this.toolStripMenuItemHttpService.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.showStateToolStripMenuItem,
			this.showAclToolStripMenuItem,
			this.showSslCertToolStripMenuItem,
			this.logsToolStripMenuItem});
			this.toolStripMenuItemHttpService.Name = "toolStripMenuItemHttpService";
			this.toolStripMenuItemHttpService.Size = new System.Drawing.Size(180, 22);
			this.toolStripMenuItemHttpService.Text = "Http Service";
			// 
			// showStateToolStripMenuItem
			// 
			this.showStateToolStripMenuItem.Name = "showStateToolStripMenuItem";
			this.showStateToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.showStateToolStripMenuItem.Text = "Show State";
			this.showStateToolStripMenuItem.Click += new System.EventHandler(this.showStateToolStripMenuItem_Click);
			// 
			// logsToolStripMenuItem
			// 
			this.logsToolStripMenuItem.Name = "logsToolStripMenuItem";
			this.logsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.logsToolStripMenuItem.Text = "Errors Folder";
			this.logsToolStripMenuItem.Click += new System.EventHandler(this.logsToolStripMenuItem_Click);
			// 
			// showAclToolStripMenuItem
			// 
			this.showAclToolStripMenuItem.Name = "showAclToolStripMenuItem";
			this.showAclToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.showAclToolStripMenuItem.Text = "Show Urlacl";
			this.showAclToolStripMenuItem.Click += new System.EventHandler(this.showAclToolStripMenuItem_Click);
			// 
			// showSslCertToolStripMenuItem
			// 
			this.showSslCertToolStripMenuItem.Name = "showSslCertToolStripMenuItem";
			this.showSslCertToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.showSslCertToolStripMenuItem.Text = "Show Sslcert";
			this.showSslCertToolStripMenuItem.Click += new System.EventHandler(this.showSslCertToolStripMenuItem_Click);
			// 
			// ServiceControllerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(734, 511);
			this.Controls.Add(this.MenuStrip);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(482, 325);
			this.Name = "ServiceControllerForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Quavezo Worker Configurator";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.panelServiceControl.ResumeLayout(false);
			this.panelServiceControl.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.MenuStrip.ResumeLayout(false);
			this.MenuStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button buttonResetToDefault;
		private ImageLabel labelAppVersion;
		private System.Windows.Forms.Label labelServiceStatus;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private System.Windows.Forms.LinkLabel linkLabelOpenLogFolder;
		private SplitButton splitButtonLoadSettings;
		private System.Windows.Forms.TableLayoutPanel panelServiceControl;
		private System.Windows.Forms.Button buttonRestartService;
		private System.Windows.Forms.Button buttonTestConnection;
		private System.Windows.Forms.ToolStrip MenuStrip;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFile;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemLoad;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSettings;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExit;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemService;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHelp;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemLogFolder;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAbout;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFirewallRule;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenFirewallMMC;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCertMan;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTestConnection;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestart;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemStartStop;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenServicesMmc;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHttpService;
		private System.Windows.Forms.ToolStripMenuItem showStateToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem logsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showAclToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showSslCertToolStripMenuItem;
	}
}

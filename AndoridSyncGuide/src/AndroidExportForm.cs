/*
 * Runs a modal wizard that readies an Android phone connection and exports chosen phone data into
 * a new dated folder. The integer mintStep drives it: SwitchViewPanel shows that step's panel, and
 * btnNext_Click increments it and calls DoNext to start the step's work. Steps 1 to 3 wait for a
 * device and then download and install a driver on a background thread, whose results come back
 * through DownloadCallBack and InstallCompletedCallBack. Step 4 picks data kinds, and step 5 runs
 * SyncManager.Export, whose events update progress and close the form. The shared isCancel flag
 * carries a user cancel into these callbacks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AndoridSyncGuide.Properties;
using System.IO;
using AndoridSyncGuide.Calendar;
using System.Threading;
using DriverDetchor;

namespace AndoridSyncGuide
{
    /// <summary>
    /// Borderless form whose instance serves one export run; the static ShowDialog below builds it
    /// after choosing the skin, and its result decides whether the export folder is kept or
    /// deleted.
    /// </summary>
    public class AndroidExportForm : ndGuiForm
    {
        #region variable
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel ndPnlMain;
        private System.Windows.Forms.Panel pnl_Step_5;
        private System.Windows.Forms.Label lblSub;
        private AndoridSyncGuide.ProgressBar pgbSub;
        private System.Windows.Forms.Panel pnl_Step_4;
        private System.Windows.Forms.ListView lvwExport;
        private System.Windows.Forms.Panel pnl_Bottom;
        private System.Windows.Forms.Label lblFAdded;
        private AndoridSyncGuide.ndButton btnSelectInv;
        private AndoridSyncGuide.ndButton btnSelectNon;
        private AndoridSyncGuide.ndButton btnSelectAll;
        private System.Windows.Forms.Label lblMain;
        private AndoridSyncGuide.ProgressBar pgbMain;
        private AndoridSyncGuide.ndButton nd_btn_Cancel;
        private AndoridSyncGuide.ndButton btnNext;
        private System.Windows.Forms.PictureBox pic4;
        private System.Windows.Forms.Panel pnl_Step2_Fill;
        private System.Windows.Forms.Panel pnl_Step2_Left;
        private System.Windows.Forms.PictureBox pic5;
        private System.Windows.Forms.Panel pnl_Step_2;
        private System.Windows.Forms.Panel pnl_Step_3;
        private System.Windows.Forms.PictureBox pic2;
        private System.Windows.Forms.PictureBox pic3;
        private System.Windows.Forms.Label lblNextTip;
        private System.Windows.Forms.ListView lvComponent;
        private System.Windows.Forms.Label lblMissingComponent;
        private AndoridSyncGuide.ProgressBar progressBar1;
        private System.Windows.Forms.Label lblPercentage;
        private System.Windows.Forms.Label lblFileSize;
        private System.Windows.Forms.Label lblDownloadComponent;
        private AndoridSyncGuide.ProgressBar pgbDownload;
        private System.Windows.Forms.Panel pnlExportFinish;
        private System.Windows.Forms.Label lblNextImport;
        private System.Windows.Forms.Label lblSuccess;
        private System.Windows.Forms.Panel pnl_Step_1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.PictureBox pic1;
        private System.Windows.Forms.Panel pnlProcess;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Label lblCloseSysTip;
        /// <summary>
        /// Starts as the caller's temporary folder, then the constructor replaces it with a new
        /// dated subfolder; every sync writer and SyncInfo.dat write under it, and it is deleted
        /// again if the dialog closes with a Cancel result.
        /// </summary>
        internal string ndFolder = string.Empty;
       
        /// <summary>
        /// Current wizard step: 1 waiting for a device, 2 missing-driver list, 3 download and
        /// install, 4 choosing export items, 5 exporting, 6 finished; the constructor may start at
        /// 1, 2 or 4.
        /// </summary>
        private int mintStep = 1;
        /// <summary>
        /// Runs the exports queued in its SyncList and reports sub progress, main progress and
        /// completion through the three events the constructor subscribes.
        /// </summary>
        private SyncManager ndSync;
        /// <summary>
        /// Shown at an off-screen position so the user never sees it; its OnDriverDetect event is
        /// what moves the wizard out of step 1 when an Android driver appears.
        /// </summary>
        private MSG_X frmMsg = new MSG_X();
        private AndroidImplement ndMobile;
        /// <summary>
        /// Two string columns, key and value, mapping each chosen export row name to the relative
        /// path its writer uses under ndFolder; rebuilt on every export start and serialized to
        /// SyncInfo.dat.
        /// </summary>
        private DataTable mdtInfo;
        private string driverPack = string.Empty;
        /// <summary>
        /// Raised by a user cancel or a declined retry; the download callback and both export
        /// progress handlers read it to stop the running operation.
        /// </summary>
        private bool isCancel = false;

        /// <summary>
        /// Static skin chosen by InitialResource before a form is constructed; the constructor
        /// copies only the non-null images onto the background and the Next and Cancel buttons.
        /// </summary>
        private static Image background;
        private static Image btn;
        private static Image btn_d;
        private static Image btn_h;
        private static Color textColor;

        /// <summary>
        /// Filled only when components are missing at start-up, and handed to the downloader when
        /// step 3 begins.
        /// </summary>
        private Dictionary<string, string> needSoftDownloadUrls;
        private bool cancelDownload;
        /// <summary>
        /// True from DownloadComponents until InstallComponents begins; while it is true at step 3,
        /// Cancel only raises isCancel and leaves closing to the download callback.
        /// </summary>
        private bool isDownloading;

        List<string> localPaths;       //下载、解压后的本地地址
        #endregion

        #region Method
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The "#" captions and small placeholder sizes here are overwritten
        /// later: SetInterface supplies the localized texts, and the constructor resizes the form
        /// and docks all five step panels to fill ndPnlMain.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Android手机连接驱动", 0);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AndroidExportForm));
            this.ndPnlMain = new System.Windows.Forms.Panel();
            this.pnl_Step_4 = new System.Windows.Forms.Panel();
            this.pnl_Step2_Left = new System.Windows.Forms.Panel();
            this.pic4 = new System.Windows.Forms.PictureBox();
            this.pnl_Step2_Fill = new System.Windows.Forms.Panel();
            this.lvwExport = new System.Windows.Forms.ListView();
            this.pnl_Bottom = new System.Windows.Forms.Panel();
            this.lblFAdded = new System.Windows.Forms.Label();
            this.btnSelectInv = new AndoridSyncGuide.ndButton();
            this.btnSelectNon = new AndoridSyncGuide.ndButton();
            this.btnSelectAll = new AndoridSyncGuide.ndButton();
            this.pnl_Step_1 = new System.Windows.Forms.Panel();
            this.pic1 = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnl_Step_5 = new System.Windows.Forms.Panel();
            this.pnlExportFinish = new System.Windows.Forms.Panel();
            this.lblNextImport = new System.Windows.Forms.Label();
            this.lblSuccess = new System.Windows.Forms.Label();
            this.pnlProcess = new System.Windows.Forms.Panel();
            this.lblSub = new System.Windows.Forms.Label();
            this.pgbSub = new AndoridSyncGuide.ProgressBar();
            this.progressBar1 = new AndoridSyncGuide.ProgressBar();
            this.lblMain = new System.Windows.Forms.Label();
            this.pgbMain = new AndoridSyncGuide.ProgressBar();
            this.pic5 = new System.Windows.Forms.PictureBox();
            this.pnl_Step_3 = new System.Windows.Forms.Panel();
            this.lblPercentage = new System.Windows.Forms.Label();
            this.lblFileSize = new System.Windows.Forms.Label();
            this.lblDownloadComponent = new System.Windows.Forms.Label();
            this.pic3 = new System.Windows.Forms.PictureBox();
            this.pgbDownload = new AndoridSyncGuide.ProgressBar();
            this.pnl_Step_2 = new System.Windows.Forms.Panel();
            this.lblCloseSysTip = new System.Windows.Forms.Label();
            this.lblNextTip = new System.Windows.Forms.Label();
            this.lvComponent = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.lblMissingComponent = new System.Windows.Forms.Label();
            this.pic2 = new System.Windows.Forms.PictureBox();
            this.nd_btn_Cancel = new AndoridSyncGuide.ndButton();
            this.btnNext = new AndoridSyncGuide.ndButton();
            this.ndPnlMain.SuspendLayout();
            this.pnl_Step_4.SuspendLayout();
            this.pnl_Step2_Left.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic4)).BeginInit();
            this.pnl_Step2_Fill.SuspendLayout();
            this.pnl_Bottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnSelectInv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSelectNon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSelectAll)).BeginInit();
            this.pnl_Step_1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic1)).BeginInit();
            this.pnl_Step_5.SuspendLayout();
            this.pnlExportFinish.SuspendLayout();
            this.pnlProcess.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic5)).BeginInit();
            this.pnl_Step_3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic3)).BeginInit();
            this.pnl_Step_2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nd_btn_Cancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnNext)).BeginInit();
            this.SuspendLayout();
            // 
            // ndPnlMain
            // 
            this.ndPnlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ndPnlMain.BackColor = System.Drawing.Color.White;
            this.ndPnlMain.Controls.Add(this.pnl_Step_4);
            this.ndPnlMain.Controls.Add(this.pnl_Step_1);
            this.ndPnlMain.Controls.Add(this.pnl_Step_5);
            this.ndPnlMain.Controls.Add(this.pnl_Step_3);
            this.ndPnlMain.Controls.Add(this.pnl_Step_2);
            this.ndPnlMain.Location = new System.Drawing.Point(16, 53);
            this.ndPnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.ndPnlMain.Name = "ndPnlMain";
            this.ndPnlMain.Size = new System.Drawing.Size(1490, 908);
            this.ndPnlMain.TabIndex = 5;
            // 
            // pnl_Step_4
            // 
            this.pnl_Step_4.BackColor = System.Drawing.Color.Transparent;
            this.pnl_Step_4.Controls.Add(this.pnl_Step2_Left);
            this.pnl_Step_4.Controls.Add(this.pnl_Step2_Fill);
            this.pnl_Step_4.Controls.Add(this.pnl_Bottom);
            this.pnl_Step_4.Location = new System.Drawing.Point(9, 418);
            this.pnl_Step_4.Margin = new System.Windows.Forms.Padding(0);
            this.pnl_Step_4.Name = "pnl_Step_4";
            this.pnl_Step_4.Size = new System.Drawing.Size(430, 400);
            this.pnl_Step_4.TabIndex = 1;
            // 
            // pnl_Step2_Left
            // 
            this.pnl_Step2_Left.BackColor = System.Drawing.Color.Transparent;
            this.pnl_Step2_Left.Controls.Add(this.pic4);
            this.pnl_Step2_Left.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnl_Step2_Left.Location = new System.Drawing.Point(0, 0);
            this.pnl_Step2_Left.Name = "pnl_Step2_Left";
            this.pnl_Step2_Left.Size = new System.Drawing.Size(245, 358);
            this.pnl_Step2_Left.TabIndex = 3;
            // 
            // pic4
            // 
            this.pic4.Image = global::AndoridSyncGuide.Properties.Resources.android_connected;
            this.pic4.Location = new System.Drawing.Point(80, 110);
            this.pic4.Name = "pic4";
            this.pic4.Size = new System.Drawing.Size(161, 289);
            this.pic4.TabIndex = 2;
            this.pic4.TabStop = false;
            // 
            // pnl_Step2_Fill
            // 
            this.pnl_Step2_Fill.Controls.Add(this.lvwExport);
            this.pnl_Step2_Fill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_Step2_Fill.Location = new System.Drawing.Point(0, 0);
            this.pnl_Step2_Fill.Name = "pnl_Step2_Fill";
            this.pnl_Step2_Fill.Size = new System.Drawing.Size(430, 358);
            this.pnl_Step2_Fill.TabIndex = 4;
            // 
            // lvwExport
            // 
            this.lvwExport.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwExport.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvwExport.FullRowSelect = true;
            this.lvwExport.GridLines = true;
            this.lvwExport.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwExport.HideSelection = false;
            this.lvwExport.Location = new System.Drawing.Point(272, 57);
            this.lvwExport.Name = "lvwExport";
            this.lvwExport.Size = new System.Drawing.Size(122, 266);
            this.lvwExport.TabIndex = 0;
            this.lvwExport.UseCompatibleStateImageBehavior = false;
            this.lvwExport.View = System.Windows.Forms.View.Details;
            // 
            // pnl_Bottom
            // 
            this.pnl_Bottom.BackgroundImage = global::AndoridSyncGuide.Properties.Resources.BottomPanel_Background;
            this.pnl_Bottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnl_Bottom.Controls.Add(this.lblFAdded);
            this.pnl_Bottom.Controls.Add(this.btnSelectInv);
            this.pnl_Bottom.Controls.Add(this.btnSelectNon);
            this.pnl_Bottom.Controls.Add(this.btnSelectAll);
            this.pnl_Bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_Bottom.Location = new System.Drawing.Point(0, 358);
            this.pnl_Bottom.Margin = new System.Windows.Forms.Padding(0);
            this.pnl_Bottom.Name = "pnl_Bottom";
            this.pnl_Bottom.Size = new System.Drawing.Size(430, 42);
            this.pnl_Bottom.TabIndex = 1;
            // 
            // lblFAdded
            // 
            this.lblFAdded.AutoSize = true;
            this.lblFAdded.BackColor = System.Drawing.Color.Transparent;
            this.lblFAdded.ForeColor = System.Drawing.Color.White;
            this.lblFAdded.Location = new System.Drawing.Point(3, 12);
            this.lblFAdded.Name = "lblFAdded";
            this.lblFAdded.Size = new System.Drawing.Size(0, 12);
            this.lblFAdded.TabIndex = 3;
            // 
            // btnSelectInv
            // 
            this.btnSelectInv.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectInv.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectInv.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSelectInv.Location = new System.Drawing.Point(324, 9);
            this.btnSelectInv.Name = "btnSelectInv";
            this.btnSelectInv.ndAutoSize = false;
            this.btnSelectInv.ndIconHoldPlace = true;
            this.btnSelectInv.ndIconImage = global::AndoridSyncGuide.Properties.Resources.SelectInv;
            this.btnSelectInv.ndIconImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSelectInv.ndIconMore = false;
            this.btnSelectInv.ndImageMore = null;
            this.btnSelectInv.ndImageMouseDown = global::AndoridSyncGuide.Properties.Resources.android_btn_d;
            this.btnSelectInv.ndImageMouseHover = global::AndoridSyncGuide.Properties.Resources.android_btn_h;
            this.btnSelectInv.ndImageMouseLeave = global::AndoridSyncGuide.Properties.Resources.android_btn;
            this.btnSelectInv.ndShowToolTipOnButton = false;
            this.btnSelectInv.ndSplit = "0,0,0,0";
            this.btnSelectInv.ndText = "#反选";
            this.btnSelectInv.ndTextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSelectInv.ndTextColor = System.Drawing.Color.Black;
            this.btnSelectInv.ndTextFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSelectInv.ndToolTip = "";
            this.btnSelectInv.ndToolTipColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(117)))), ((int)(((byte)(117)))));
            this.btnSelectInv.ndToolTipFont = new System.Drawing.Font("Arial", 9F);
            this.btnSelectInv.Size = new System.Drawing.Size(70, 23);
            this.btnSelectInv.TabIndex = 2;
            this.btnSelectInv.TabStop = false;
            this.btnSelectInv.Click += new System.EventHandler(this.btnSelectInv_Click);
            // 
            // btnSelectNon
            // 
            this.btnSelectNon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectNon.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectNon.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSelectNon.Location = new System.Drawing.Point(250, 9);
            this.btnSelectNon.Name = "btnSelectNon";
            this.btnSelectNon.ndAutoSize = false;
            this.btnSelectNon.ndIconHoldPlace = true;
            this.btnSelectNon.ndIconImage = global::AndoridSyncGuide.Properties.Resources.SelectNone;
            this.btnSelectNon.ndIconImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSelectNon.ndIconMore = false;
            this.btnSelectNon.ndImageMore = null;
            this.btnSelectNon.ndImageMouseDown = global::AndoridSyncGuide.Properties.Resources.android_btn_d;
            this.btnSelectNon.ndImageMouseHover = global::AndoridSyncGuide.Properties.Resources.android_btn_h;
            this.btnSelectNon.ndImageMouseLeave = global::AndoridSyncGuide.Properties.Resources.android_btn;
            this.btnSelectNon.ndShowToolTipOnButton = false;
            this.btnSelectNon.ndSplit = "0,0,0,0";
            this.btnSelectNon.ndText = "#不选";
            this.btnSelectNon.ndTextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSelectNon.ndTextColor = System.Drawing.Color.Black;
            this.btnSelectNon.ndTextFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSelectNon.ndToolTip = "";
            this.btnSelectNon.ndToolTipColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(117)))), ((int)(((byte)(117)))));
            this.btnSelectNon.ndToolTipFont = new System.Drawing.Font("Arial", 9F);
            this.btnSelectNon.Size = new System.Drawing.Size(70, 23);
            this.btnSelectNon.TabIndex = 1;
            this.btnSelectNon.TabStop = false;
            this.btnSelectNon.Click += new System.EventHandler(this.btnSelectNon_Click);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectAll.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectAll.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSelectAll.Location = new System.Drawing.Point(174, 9);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.ndAutoSize = false;
            this.btnSelectAll.ndIconHoldPlace = true;
            this.btnSelectAll.ndIconImage = global::AndoridSyncGuide.Properties.Resources.SelectAll;
            this.btnSelectAll.ndIconImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSelectAll.ndIconMore = false;
            this.btnSelectAll.ndImageMore = null;
            this.btnSelectAll.ndImageMouseDown = global::AndoridSyncGuide.Properties.Resources.android_btn_d;
            this.btnSelectAll.ndImageMouseHover = global::AndoridSyncGuide.Properties.Resources.android_btn_h;
            this.btnSelectAll.ndImageMouseLeave = global::AndoridSyncGuide.Properties.Resources.android_btn;
            this.btnSelectAll.ndShowToolTipOnButton = false;
            this.btnSelectAll.ndSplit = "0,0,0,0";
            this.btnSelectAll.ndText = "#全选";
            this.btnSelectAll.ndTextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSelectAll.ndTextColor = System.Drawing.Color.Black;
            this.btnSelectAll.ndTextFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSelectAll.ndToolTip = "";
            this.btnSelectAll.ndToolTipColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(117)))), ((int)(((byte)(117)))));
            this.btnSelectAll.ndToolTipFont = new System.Drawing.Font("Arial", 9F);
            this.btnSelectAll.Size = new System.Drawing.Size(70, 23);
            this.btnSelectAll.TabIndex = 0;
            this.btnSelectAll.TabStop = false;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // pnl_Step_1
            // 
            this.pnl_Step_1.Controls.Add(this.pic1);
            this.pnl_Step_1.Controls.Add(this.lblMessage);
            this.pnl_Step_1.Controls.Add(this.lblStatus);
            this.pnl_Step_1.Location = new System.Drawing.Point(855, 11);
            this.pnl_Step_1.Name = "pnl_Step_1";
            this.pnl_Step_1.Size = new System.Drawing.Size(611, 399);
            this.pnl_Step_1.TabIndex = 4;
            // 
            // pic1
            // 
            this.pic1.Image = global::AndoridSyncGuide.Properties.Resources.android_disconnected;
            this.pic1.Location = new System.Drawing.Point(80, 110);
            this.pic1.Name = "pic1";
            this.pic1.Size = new System.Drawing.Size(161, 289);
            this.pic1.TabIndex = 3;
            this.pic1.TabStop = false;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold);
            this.lblMessage.Location = new System.Drawing.Point(279, 170);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(271, 29);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "#正在等待连接您的iPhone手机(GPhone)";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(284, 243);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(359, 60);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "#提示： \r\n\r\n1. 请用数据线将您的Android手机连接至此电脑。\r\n2. 如果您的手机已正常连接，请耐心" +
                "等待所有系统驱动安装完成。\r\n3. 一切准备就绪后，我们将自动进入到下一步骤。";
            // 
            // pnl_Step_5
            // 
            this.pnl_Step_5.BackColor = System.Drawing.Color.Transparent;
            this.pnl_Step_5.Controls.Add(this.pnlExportFinish);
            this.pnl_Step_5.Controls.Add(this.pnlProcess);
            this.pnl_Step_5.Controls.Add(this.pic5);
            this.pnl_Step_5.Location = new System.Drawing.Point(458, 423);
            this.pnl_Step_5.Margin = new System.Windows.Forms.Padding(0);
            this.pnl_Step_5.Name = "pnl_Step_5";
            this.pnl_Step_5.Size = new System.Drawing.Size(382, 486);
            this.pnl_Step_5.TabIndex = 2;
            // 
            // pnlExportFinish
            // 
            this.pnlExportFinish.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlExportFinish.Controls.Add(this.lblNextImport);
            this.pnlExportFinish.Controls.Add(this.lblSuccess);
            this.pnlExportFinish.Location = new System.Drawing.Point(323, 169);
            this.pnlExportFinish.Name = "pnlExportFinish";
            this.pnlExportFinish.Size = new System.Drawing.Size(0, 140);
            this.pnlExportFinish.TabIndex = 18;
            this.pnlExportFinish.Visible = false;
            // 
            // lblNextImport
            // 
            this.lblNextImport.AutoSize = true;
            this.lblNextImport.Location = new System.Drawing.Point(9, 80);
            this.lblNextImport.Name = "lblNextImport";
            this.lblNextImport.Size = new System.Drawing.Size(215, 12);
            this.lblNextImport.TabIndex = 17;
            this.lblNextImport.Text = "#单击\"下一步\"我们将为您导入这些数据";
            // 
            // lblSuccess
            // 
            this.lblSuccess.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSuccess.AutoEllipsis = true;
            this.lblSuccess.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblSuccess.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSuccess.Location = new System.Drawing.Point(7, 23);
            this.lblSuccess.Name = "lblSuccess";
            this.lblSuccess.Size = new System.Drawing.Size(0, 38);
            this.lblSuccess.TabIndex = 16;
            this.lblSuccess.Text = "#导出完成！";
            this.lblSuccess.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlProcess
            // 
            this.pnlProcess.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlProcess.Controls.Add(this.lblSub);
            this.pnlProcess.Controls.Add(this.pgbSub);
            this.pnlProcess.Controls.Add(this.progressBar1);
            this.pnlProcess.Controls.Add(this.lblMain);
            this.pnlProcess.Controls.Add(this.pgbMain);
            this.pnlProcess.Location = new System.Drawing.Point(254, 180);
            this.pnlProcess.Name = "pnlProcess";
            this.pnlProcess.Size = new System.Drawing.Size(72, 158);
            this.pnlProcess.TabIndex = 19;
            // 
            // lblSub
            // 
            this.lblSub.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSub.AutoEllipsis = true;
            this.lblSub.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSub.Location = new System.Drawing.Point(39, 33);
            this.lblSub.Name = "lblSub";
            this.lblSub.Size = new System.Drawing.Size(21, 23);
            this.lblSub.TabIndex = 6;
            this.lblSub.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pgbSub
            // 
            this.pgbSub.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pgbSub.BackColor = System.Drawing.Color.Transparent;
            this.pgbSub.Location = new System.Drawing.Point(39, 59);
            this.pgbSub.Name = "pgbSub";
            this.pgbSub.Size = new System.Drawing.Size(21, 17);
            this.pgbSub.TabIndex = 5;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.BackColor = System.Drawing.Color.Transparent;
            this.progressBar1.Location = new System.Drawing.Point(39, 33);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(21, 17);
            this.progressBar1.TabIndex = 5;
            // 
            // lblMain
            // 
            this.lblMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMain.AutoEllipsis = true;
            this.lblMain.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMain.Location = new System.Drawing.Point(39, 108);
            this.lblMain.Name = "lblMain";
            this.lblMain.Size = new System.Drawing.Size(19, 23);
            this.lblMain.TabIndex = 8;
            this.lblMain.Text = "#总进度...";
            this.lblMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pgbMain
            // 
            this.pgbMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pgbMain.BackColor = System.Drawing.Color.Transparent;
            this.pgbMain.Location = new System.Drawing.Point(39, 134);
            this.pgbMain.Name = "pgbMain";
            this.pgbMain.Size = new System.Drawing.Size(19, 17);
            this.pgbMain.TabIndex = 7;
            // 
            // pic5
            // 
            this.pic5.Image = global::AndoridSyncGuide.Properties.Resources.android_connected;
            this.pic5.Location = new System.Drawing.Point(80, 110);
            this.pic5.Name = "pic5";
            this.pic5.Size = new System.Drawing.Size(161, 289);
            this.pic5.TabIndex = 9;
            this.pic5.TabStop = false;
            // 
            // pnl_Step_3
            // 
            this.pnl_Step_3.Controls.Add(this.lblPercentage);
            this.pnl_Step_3.Controls.Add(this.lblFileSize);
            this.pnl_Step_3.Controls.Add(this.lblDownloadComponent);
            this.pnl_Step_3.Controls.Add(this.pic3);
            this.pnl_Step_3.Controls.Add(this.pgbDownload);
            this.pnl_Step_3.Location = new System.Drawing.Point(458, 11);
            this.pnl_Step_3.Name = "pnl_Step_3";
            this.pnl_Step_3.Size = new System.Drawing.Size(382, 409);
            this.pnl_Step_3.TabIndex = 3;
            // 
            // lblPercentage
            // 
            this.lblPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPercentage.Location = new System.Drawing.Point(199, 266);
            this.lblPercentage.Name = "lblPercentage";
            this.lblPercentage.Size = new System.Drawing.Size(115, 21);
            this.lblPercentage.TabIndex = 6;
            this.lblPercentage.Text = "已完成: {0}";
            this.lblPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFileSize
            // 
            this.lblFileSize.Location = new System.Drawing.Point(295, 266);
            this.lblFileSize.Name = "lblFileSize";
            this.lblFileSize.Size = new System.Drawing.Size(117, 21);
            this.lblFileSize.TabIndex = 6;
            this.lblFileSize.Text = "文件大小: {0}";
            this.lblFileSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDownloadComponent
            // 
            this.lblDownloadComponent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDownloadComponent.Location = new System.Drawing.Point(295, 219);
            this.lblDownloadComponent.Name = "lblDownloadComponent";
            this.lblDownloadComponent.Size = new System.Drawing.Size(19, 21);
            this.lblDownloadComponent.TabIndex = 6;
            this.lblDownloadComponent.Text = "#正在下载组件，请稍等...";
            this.lblDownloadComponent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pic3
            // 
            this.pic3.Image = global::AndoridSyncGuide.Properties.Resources.android_connected;
            this.pic3.Location = new System.Drawing.Point(80, 110);
            this.pic3.Name = "pic3";
            this.pic3.Size = new System.Drawing.Size(161, 289);
            this.pic3.TabIndex = 2;
            this.pic3.TabStop = false;
            // 
            // pgbDownload
            // 
            this.pgbDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pgbDownload.BackColor = System.Drawing.Color.Transparent;
            this.pgbDownload.Location = new System.Drawing.Point(297, 243);
            this.pgbDownload.Name = "pgbDownload";
            this.pgbDownload.Size = new System.Drawing.Size(17, 17);
            this.pgbDownload.TabIndex = 5;
            // 
            // pnl_Step_2
            // 
            this.pnl_Step_2.Controls.Add(this.lblCloseSysTip);
            this.pnl_Step_2.Controls.Add(this.lblNextTip);
            this.pnl_Step_2.Controls.Add(this.lvComponent);
            this.pnl_Step_2.Controls.Add(this.lblMissingComponent);
            this.pnl_Step_2.Controls.Add(this.pic2);
            this.pnl_Step_2.Location = new System.Drawing.Point(14, 11);
            this.pnl_Step_2.Name = "pnl_Step_2";
            this.pnl_Step_2.Size = new System.Drawing.Size(425, 400);
            this.pnl_Step_2.TabIndex = 3;
            // 
            // lblCloseSysTip
            // 
            this.lblCloseSysTip.AutoSize = true;
            this.lblCloseSysTip.Location = new System.Drawing.Point(291, 298);
            this.lblCloseSysTip.Name = "lblCloseSysTip";
            this.lblCloseSysTip.Size = new System.Drawing.Size(371, 12);
            this.lblCloseSysTip.TabIndex = 6;
            this.lblCloseSysTip.Text = "#请关闭系统弹出的添加新硬件向导，我们将自动为您安装硬件驱动。";
            // 
            // lblNextTip
            // 
            this.lblNextTip.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNextTip.Location = new System.Drawing.Point(291, 329);
            this.lblNextTip.Name = "lblNextTip";
            this.lblNextTip.Size = new System.Drawing.Size(60, 21);
            this.lblNextTip.TabIndex = 5;
            this.lblNextTip.Text = "#单击\"下一步\"我们将替您下载并安装这些组件";
            this.lblNextTip.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lvComponent
            // 
            this.lvComponent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvComponent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvComponent.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvComponent.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1});
            this.lvComponent.Location = new System.Drawing.Point(293, 189);
            this.lvComponent.Name = "lvComponent";
            this.lvComponent.Size = new System.Drawing.Size(58, 97);
            this.lvComponent.SmallImageList = this.imageList1;
            this.lvComponent.TabIndex = 4;
            this.lvComponent.TabStop = false;
            this.lvComponent.UseCompatibleStateImageBehavior = false;
            this.lvComponent.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 450;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "PlatformAndroid.png");
            // 
            // lblMissingComponent
            // 
            this.lblMissingComponent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMissingComponent.Location = new System.Drawing.Point(291, 164);
            this.lblMissingComponent.Name = "lblMissingComponent";
            this.lblMissingComponent.Size = new System.Drawing.Size(60, 21);
            this.lblMissingComponent.TabIndex = 3;
            this.lblMissingComponent.Text = "#要使您的手机能够正常使用，您还需要安装以下组件：";
            this.lblMissingComponent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pic2
            // 
            this.pic2.Image = global::AndoridSyncGuide.Properties.Resources.android_connected;
            this.pic2.Location = new System.Drawing.Point(80, 110);
            this.pic2.Name = "pic2";
            this.pic2.Size = new System.Drawing.Size(161, 289);
            this.pic2.TabIndex = 2;
            this.pic2.TabStop = false;
            // 
            // nd_btn_Cancel
            // 
            this.nd_btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nd_btn_Cancel.BackColor = System.Drawing.Color.Transparent;
            this.nd_btn_Cancel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.nd_btn_Cancel.Location = new System.Drawing.Point(1431, 980);
            this.nd_btn_Cancel.Name = "nd_btn_Cancel";
            this.nd_btn_Cancel.ndAutoSize = false;
            this.nd_btn_Cancel.ndIconHoldPlace = true;
            this.nd_btn_Cancel.ndIconImage = null;
            this.nd_btn_Cancel.ndIconImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.nd_btn_Cancel.ndIconMore = false;
            this.nd_btn_Cancel.ndImageMore = null;
            this.nd_btn_Cancel.ndImageMouseDown = global::AndoridSyncGuide.Properties.Resources.android_btn_d;
            this.nd_btn_Cancel.ndImageMouseHover = global::AndoridSyncGuide.Properties.Resources.android_btn_h;
            this.nd_btn_Cancel.ndImageMouseLeave = global::AndoridSyncGuide.Properties.Resources.android_btn;
            this.nd_btn_Cancel.ndShowToolTipOnButton = false;
            this.nd_btn_Cancel.ndSplit = "3,3,3,3";
            this.nd_btn_Cancel.ndText = "#取消";
            this.nd_btn_Cancel.ndTextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.nd_btn_Cancel.ndTextColor = System.Drawing.Color.Black;
            this.nd_btn_Cancel.ndTextFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.nd_btn_Cancel.ndToolTip = "";
            this.nd_btn_Cancel.ndToolTipColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(117)))), ((int)(((byte)(117)))));
            this.nd_btn_Cancel.ndToolTipFont = new System.Drawing.Font("Arial", 9F);
            this.nd_btn_Cancel.Size = new System.Drawing.Size(75, 26);
            this.nd_btn_Cancel.TabIndex = 7;
            this.nd_btn_Cancel.TabStop = false;
            this.nd_btn_Cancel.Click += new System.EventHandler(this.nd_btn_Cancel_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNext.BackColor = System.Drawing.Color.Transparent;
            this.btnNext.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnNext.Location = new System.Drawing.Point(1350, 980);
            this.btnNext.Name = "btnNext";
            this.btnNext.ndAutoSize = false;
            this.btnNext.ndIconHoldPlace = true;
            this.btnNext.ndIconImage = null;
            this.btnNext.ndIconImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnNext.ndIconMore = false;
            this.btnNext.ndImageMore = null;
            this.btnNext.ndImageMouseDown = global::AndoridSyncGuide.Properties.Resources.android_btn_d;
            this.btnNext.ndImageMouseHover = global::AndoridSyncGuide.Properties.Resources.android_btn_h;
            this.btnNext.ndImageMouseLeave = global::AndoridSyncGuide.Properties.Resources.android_btn;
            this.btnNext.ndShowToolTipOnButton = false;
            this.btnNext.ndSplit = "3,3,3,3";
            this.btnNext.ndText = "#下一步";
            this.btnNext.ndTextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnNext.ndTextColor = System.Drawing.Color.Black;
            this.btnNext.ndTextFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnNext.ndToolTip = "";
            this.btnNext.ndToolTipColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(117)))), ((int)(((byte)(117)))));
            this.btnNext.ndToolTipFont = new System.Drawing.Font("Arial", 9F);
            this.btnNext.Size = new System.Drawing.Size(75, 26);
            this.btnNext.TabIndex = 6;
            this.btnNext.TabStop = false;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // AndroidExportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1522, 1014);
            this.Controls.Add(this.ndPnlMain);
            this.Controls.Add(this.nd_btn_Cancel);
            this.Controls.Add(this.btnNext);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(160, 115);
            this.Name = "AndroidExportForm";
            this.ndGuiBackground = global::AndoridSyncGuide.Properties.Resources.android_background_white;
            this.ndSplit = "140,60,20,55";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.AndroidExportForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExportForm_FormClosing);
            this.Resize += new System.EventHandler(this.AndroidExportForm_Resize);
            this.ndPnlMain.ResumeLayout(false);
            this.pnl_Step_4.ResumeLayout(false);
            this.pnl_Step2_Left.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic4)).EndInit();
            this.pnl_Step2_Fill.ResumeLayout(false);
            this.pnl_Bottom.ResumeLayout(false);
            this.pnl_Bottom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnSelectInv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSelectNon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSelectAll)).EndInit();
            this.pnl_Step_1.ResumeLayout(false);
            this.pnl_Step_1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic1)).EndInit();
            this.pnl_Step_5.ResumeLayout(false);
            this.pnlExportFinish.ResumeLayout(false);
            this.pnlExportFinish.PerformLayout();
            this.pnlProcess.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic5)).EndInit();
            this.pnl_Step_3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic3)).EndInit();
            this.pnl_Step_2.ResumeLayout(false);
            this.pnl_Step_2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nd_btn_Cancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnNext)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructor
        /// <summary>
        /// Sets the static skin for plat first, because the constructor reads those statics.
        /// tmpFolder is replaced with the dated export folder only when the dialog returns OK; on
        /// any other result the caller keeps its original path.
        /// </summary>
        public static DialogResult ShowDialog(ref string tmpFolder, string langFile, PlatForm plat, ExportOption option)
        {
            InitialResource(plat);
            ExportList exportMenu = new ExportList(option);
            AndroidExportForm dlg = new AndroidExportForm(tmpFolder, langFile, exportMenu);
            DialogResult res = dlg.ShowDialog();
            if (DialogResult.OK == res)
            {
                tmpFolder = dlg.ndFolder;
            }
            return res;
        }

        /// <summary>
        /// Android, iPhone and WM each set all four images and the text color; any other value sets
        /// only the background, so the other statics keep what an earlier call left in them, or
        /// null on a first call.
        /// </summary>
        private static void InitialResource(PlatForm plat)
        {
            switch (plat)
            {
                case PlatForm.Android:
                    background = Resources.android_background_white;
                    btn = Resources.android_btn;
                    btn_d = Resources.android_btn_d;
                    btn_h = Resources.android_btn_h;
                    textColor = Color.Black;
                    break;
                case PlatForm.iPhone:
                    background = Resources.ip_background_white;
                    btn = Resources.ip_btn;
                    btn_d = Resources.ip_btn_d;
                    btn_h = Resources.ip_btn_h;
                    textColor = Color.White;
                    break;
                case PlatForm.WM:
                    background = Resources.wm_background_white;
                    btn = Resources.wm_btn;
                    btn_d = Resources.wm_btn_d;
                    btn_h = Resources.wm_btn_h;
                    textColor = Color.White;
                    break;
                default:
                    background = Resources.android_background_white;
                    break;
            }
        }

        internal AndroidExportForm(string tmpFolder, string langFile, ExportList exportList)
        {
            this.InitializeComponent();
            ndFolder = tmpFolder;
            // TrimEnd keeps a trailing backslash in tmpFolder from producing a doubled separator
            // when the subfolder name is appended.
            string path = ndFolder.TrimEnd('\\');
            path += @"\android(" + DateTime.Now.ToString("yyyy-MM-dd") + ")";
            string tPath = path;
            int count = 1;
            // Probes for a free name: the base "android(<today as yyyy-MM-dd>)" first, then
            // suffixes _1, _2 and so on; if the base and _1 both exist, the loop stops at _2 with
            // count left at 3.
            while (Directory.Exists(tPath))
            {
                tPath = path + "_" + count.ToString();
                count++;
            }

            ndFolder = tPath;
            Common.CheckFolder(ndFolder);
            if (!string.IsNullOrEmpty(langFile) && File.Exists(langFile))
            {
                // The language file is loaded into the shared LanguageManager only when a path is
                // given and the file exists; otherwise the instance is used as it already stands.
                LanguageManager.GetInstance(langFile);
            }
            if (background != null)
            {
                this.ndGuiBackground = background;
            }
            if (btn != null)
            {
                this.btnNext.ndImageMouseLeave = btn;
                this.nd_btn_Cancel.ndImageMouseLeave = btn;
            }
            if (btn_d != null)
            {
                this.btnNext.ndImageMouseDown = btn_d;
                this.nd_btn_Cancel.ndImageMouseDown = btn_d;
            }
            if (btn_h != null)
            {
                this.btnNext.ndImageMouseHover = btn_h;
                this.nd_btn_Cancel.ndImageMouseHover = btn_h;
            }
            if (textColor != null)
            {
                this.btnNext.ndTextColor = textColor;
                this.nd_btn_Cancel.ndTextColor = textColor;
            }
            Size = new Size(800, 600);
            mdtInfo = new DataTable();
            mdtInfo.Columns.Add("key", Type.GetType("System.String"));
            mdtInfo.Columns.Add("value", Type.GetType("System.String"));
            ndMobile = new AndroidImplement();
            // Detaching before attaching leaves a single ConnectedEvent subscription on the device
            // object.
            ndMobile.Connect -= new EventHandler(ConnectedEvent);
            ndMobile.Connect += new EventHandler(ConnectedEvent);
            ndMobile.Initalize();
            // All five panels fill the same area on top of each other; SwitchViewPanel decides
            // which one is visible.
            pnl_Step_1.Dock = DockStyle.Fill;
            pnl_Step_2.Dock = DockStyle.Fill;
            pnl_Step_3.Dock = DockStyle.Fill;
            pnl_Step_4.Dock = DockStyle.Fill;
            pnl_Step_5.Dock = DockStyle.Fill;

            #region simple component
            // Replaces the designer's placeholder row and column with one localized column 397
            // pixels wide; the component rows are added further down only when something is
            // missing.
            lvComponent.Items.Clear();
            lvComponent.Columns.Clear();
            lvComponent.View = View.Details;
            lvComponent.SmallImageList = imageList1;
            lvComponent.MultiSelect = true;
            lvComponent.GridLines = true;
            lvComponent.FullRowSelect = true;
            lvComponent.Columns.Add(LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Columns.ComponentName", "组件名称"), 397, HorizontalAlignment.Center);
            #endregion

            #region export items
            lvwExport.Items.Clear();
            lvwExport.Columns.Clear();
            lvwExport.View = View.Details;
            // Checkboxes mark which data kinds get exported; InitSyncManager reads CheckedItems
            // when step 5 starts.
            lvwExport.CheckBoxes = true;
            lvwExport.FullRowSelect = true;
            lvwExport.LabelEdit = false;
            lvwExport.GridLines = true;
            lvwExport.MultiSelect = true;
            lvwExport.Columns.Add(LanguageManager.GetInstance().GetString("S60SyncGuide.ListView.ChooseExportItem", "待转内容选择"), 450, HorizontalAlignment.Left);
            #endregion

            // SyncManager receives the original tmpFolder, while each sync writer created in
            // InitSyncManager receives the dated ndFolder.
            ndSync = new SyncManager(tmpFolder);
            // The same detach-then-attach pattern is used for each of the three SyncManager
            // events.
            ndSync.SyncSubProgress -= new EventHandler<SyncProgressEventArgs>(ExportSubProgress);
            ndSync.SyncSubProgress += new EventHandler<SyncProgressEventArgs>(ExportSubProgress);
            ndSync.SyncMainProgress -= new EventHandler<SyncProgressEventArgs>(ExportMainProgress);
            ndSync.SyncMainProgress += new EventHandler<SyncProgressEventArgs>(ExportMainProgress);
            ndSync.SyncMainCompleted -= new EventHandler<SyncCompletedEventArgs>(ExportCompleted);
            ndSync.SyncMainCompleted += new EventHandler<SyncCompletedEventArgs>(ExportCompleted);

            this.InitListViewData(exportList);


            // Chooses the start step: 4 when components are already in place; otherwise 2 when a
            // USB Android driver entry is found, else 1 to wait for a phone.
            if (EnvironmentCheck.ComponentOK())     //环境检查完成
            {
                mintStep = 4;
            }
            else
            {
                needSoftDownloadUrls = EnvironmentCheck.GetNeedSoftDownloadUrls();
                // Row text with image index 0, the Android icon held in imageList1.
                lvComponent.Items.Add(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Android", "Android手机连接驱动"), 0);               
                List<DriverInfo> drivers = DriverHelper.EnumUsbDriver(DriverHelper.GetAndroidDriverInfo(true));   //usb挂载一个android设备时，用所能得到的所有信息可以唯一识别。                

                if (drivers == null || drivers.Count == 0)
                {
                    //没有安装驱动

                    mintStep = 1;
                }
                else
                {
                    mintStep = 2;
                }
            }
            // Only the panel is switched here; DoNext is not called, so no step work starts inside
            // the constructor.
            this.SwitchViewPanel();
            Application.DoEvents();
            // Hide off the window and validate
            frmMsg.Location = new Point(-2000, -2000);
            // The hidden window must be shown for it to run; its driver-detect handler is attached
            // right after, detached first so it is only attached once.
            frmMsg.Show();
            frmMsg.OnDriverDetect -= FrmMsg_OnDriverDetect;
            frmMsg.OnDriverDetect += FrmMsg_OnDriverDetect;
            // Returns focus to this form after the off-screen window was shown.
            this.Select();
        }

        /// <summary>
        /// Fills every caption from the language manager, each key paired with a built-in default
        /// text. The main-progress label starts as "0/N", where N is the number of export rows, for
        /// example 0/4 when all four data kinds were offered. The file size and percentage labels
        /// start empty until the first download callback fills them.
        /// </summary>
        protected override void SetInterface()
        {
            Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.ExportFromAndroid", "从Android手机导出");
            nd_btn_Cancel.ndText = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Button.Cancel", "取消");
            btnNext.ndText = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Button.Next", "下一步");
            btnSelectAll.ndText = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Button.SelectAll", "全选");
            btnSelectInv.ndText = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Button.ReSelect", "反选");
            btnSelectNon.ndText = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Button.SelectNone", "不选");
            this.lblMessage.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.PleaseConnectgPhone", "正在等待连接您的Android手机");
            this.lblStatus.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Disconnect", "提示： \r\n\r\n1. 请用数据线将您的Android手机连接至此电脑。\r\n2. 如果您的手机已正常连接，请耐心等待所有系统驱动安装完成。\r\n3. 一切准备就绪后，我们将自动进入到下一步骤。");
            this.lblMissingComponent.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.ComponentNeed", "要使您的Android能够正常使用，您还需要安装以下组件： ");
            this.lblNextTip.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.DownInstallCompont", "单击\"下一步\"我们将替您下载并安装这些组件");
            this.lblCloseSysTip.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.CloseSystemTip", "请关闭系统弹出的添加新硬件向导，我们将自动为您安装硬件驱动。");
            this.lblDownloadComponent.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.ComponentDowning", "正在下载组件，请稍等...");
            this.lblSuccess.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.ExportFinish", "导出完成！");
            this.lblNextImport.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.BeginImport", "单击“下一步”我们将为您导入这些数据。");
            this.lblMain.Text = string.Format(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.ExportMainProgress", "数据读取总进度...( {0}/{1} )"), "0", this.lvwExport.Items.Count.ToString());
            this.lblFileSize.Text = string.Empty;
            this.lblPercentage.Text = string.Empty;
        }

        /// <summary>
        /// Runs on every close. A Cancel result removes the whole ndFolder with any partial
        /// exports; errors there are swallowed so closing still goes ahead. frmMsg is detached and
        /// disposed in both cases.
        /// </summary>
        private void ExportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.Cancel)
            {
                // clear temp files
                try
                {
                    if (Directory.Exists(ndFolder))
                    {
                        Directory.Delete(ndFolder, true);
                    }
                }
                catch
                { }
            }
            frmMsg.OnDriverDetect -= FrmMsg_OnDriverDetect;
            frmMsg.Dispose();
        }

        /// <summary>
        /// Adds one checked row, each in its own group, for every data kind the ExportList enables,
        /// in the order contacts, SMS, call history, calendar. Row names such as "ItemSMS" are the
        /// keys InitSyncManager switches on, so renaming one here needs the same change there.
        /// </summary>
        private void InitListViewData(ExportList exportLst)
        {
            ListViewItem item = null;
            // add addressbook items
            if (exportLst.ShowAddressBook)
            {
                item = this.lvwExport.Items.Add("ItemAddressBook", LanguageManager.GetInstance().GetString("AndroidSyncGuide.ListViewItem.Contact", "联系人"), null);
                item.Group = this.lvwExport.Groups.Add("GroupAddressBook", LanguageManager.GetInstance().GetString("AndroidSyncGuide.ListViewItem.Contact", "联系人"));
                item.Checked = true;
            }
            // add message items
            if (exportLst.ShowMsg)
            {
                item = this.lvwExport.Items.Add("ItemSMS", LanguageManager.GetInstance().GetString("AndroidSyncGuide.ListViewItem.SMS", "短信"), null);
                item.Group = this.lvwExport.Groups.Add("GroupSMS", LanguageManager.GetInstance().GetString("AndroidSyncGuide.ListViewItem.SMS", "短信"));
                item.Checked = true;
            }
            // add calllog items
            if (exportLst.ShowCallHistory)
            {
                item = this.lvwExport.Items.Add("ItemCallHistory", LanguageManager.GetInstance().GetString("AndroidSyncGuide.ListViewItem.Callhistory", "通话记录"), null);
                item.Group = this.lvwExport.Groups.Add("GroupCallHistory", LanguageManager.GetInstance().GetString("AndroidSyncGuide.ListViewItem.Callhistory", "通话记录"));
                item.Checked = true;
            }
            // add calendar items
            if (exportLst.ShowCalendar)
            {
                item = this.lvwExport.Items.Add("ItemCalendar", LanguageManager.GetInstance().GetString("AndroidSyncGuide.ListViewItem.Calendar", "行事历"), null);
                item.Group = this.lvwExport.Groups.Add("GroupCalendar", LanguageManager.GetInstance().GetString("AndroidSyncGuide.ListViewItem.Calendar", "行事历"));
                item.Checked = true;
            }
        }

        /// <summary>
        /// Clears the sync queue and mdtInfo first so each call starts empty. For every checked row
        /// it creates the matching writer over ndMobile and ndFolder and records its output path;
        /// checking SMS and calendar, for example, queues two writers and adds the rows ItemSMS to
        /// \sms.dat and ItemCalendar to \calendar.dat. A row name matching no case adds nothing.
        /// </summary>
        private void InitSyncManager()
        {
            ndSync.SyncList.Clear();
            this.mdtInfo.Rows.Clear();

            foreach (ListViewItem item in this.lvwExport.CheckedItems)
            {
                switch (item.Name)
                {
                    case "ItemAddressBook":     //联系人
                        ContactSync ct = new ContactSync(this.ndMobile, ndFolder);
                        ndSync.SyncList.Add(ct);
                        this.mdtInfo.Rows.Add(new object[] { "ItemAddressBook", @"\Contact" });
                        break;

                    case "ItemSMS":         //短信
                        SMSSync ss = new SMSSync(this.ndMobile, ndFolder);
                        ndSync.SyncList.Add(ss);
                        this.mdtInfo.Rows.Add(new object[] { "ItemSMS", @"\sms.dat" });
                        break;
                    case "ItemCallHistory":     //通话记录
                        CallHistorySync cs = new CallHistorySync(this.ndMobile, ndFolder);
                        ndSync.SyncList.Add(cs);
                        this.mdtInfo.Rows.Add(new object[] { "ItemCallHistory", @"\callhistory.dat" });
                        break;
                    case "ItemCalendar":        //行事历
                        CalendarSync cas = new CalendarSync(this.ndMobile, ndFolder);
                        ndSync.SyncList.Add(cas);
                        this.mdtInfo.Rows.Add(new object[] { "ItemCalendar", @"\calendar.dat" });
                        break;

                }
            }
            // SyncInfo.dat is written before the export begins, so it lists what was requested
            // even if the export is cut short.
            SaveExportInfo();
            // Progress and completion come back through ExportSubProgress, ExportMainProgress and
            // ExportCompleted.
            ndSync.Export();
        }

        /// <summary>
        /// Shows only the panel for mintStep and sets whether Next can be used: enabled at steps 2
        /// and 4, disabled at 1, 3 and 5, where an event or callback moves the wizard on or
        /// re-enables the button. Any other value, such as 6, leaves the panels as they are.
        /// </summary>
        private void SwitchViewPanel()
        {
            switch (mintStep)
            {
                case 1:
                    pnl_Step_1.Visible = true;
                    pnl_Step_2.Visible = false;
                    pnl_Step_3.Visible = false;
                    pnl_Step_4.Visible = false;
                    pnl_Step_5.Visible = false;
                    btnNext.Enabled = false;
                    break;
                case 2:
                    pnl_Step_1.Visible = false;
                    pnl_Step_2.Visible = true;
                    pnl_Step_3.Visible = false;
                    pnl_Step_4.Visible = false;
                    pnl_Step_5.Visible = false;
                    btnNext.Enabled = true;
                    break;
                case 3:
                    pnl_Step_1.Visible = false;
                    pnl_Step_2.Visible = false;
                    pnl_Step_3.Visible = true;
                    pnl_Step_4.Visible = false;
                    pnl_Step_5.Visible = false;
                    btnNext.Enabled = false;
                    break;
                case 4:
                    pnl_Step_1.Visible = false;
                    pnl_Step_2.Visible = false;
                    pnl_Step_3.Visible = false;
                    pnl_Step_4.Visible = true;
                    pnl_Step_5.Visible = false;
                    btnNext.Enabled = true;
                    break;
                case 5:
                    pnl_Step_1.Visible = false;
                    pnl_Step_2.Visible = false;
                    pnl_Step_3.Visible = false;
                    pnl_Step_4.Visible = false;
                    pnl_Step_5.Visible = true;
                    btnNext.Enabled = false;
                    break;
                default:
                    break;
            }
            // Pumps messages so the new panel paints before DoNext starts long work on the UI
            // thread.
            Application.DoEvents();
        }

        /// <summary>
        /// Starts the work for the step just entered: 3 downloads and installs components, 5 starts
        /// the export, and 6 closes with OK. Steps 1, 2 and 4 need no work here because the user or
        /// an event moves them on.
        /// </summary>
        private void DoNext()
        {
            switch (mintStep)
            {
                case 3:     //下载联网程序
                    DownloadComponents();
                    break;
                case 4:
                    break;
                case 5:     //开始导出
                    InitSyncManager();
                    break;
                case 6:     //同步结束
                    DialogResult = DialogResult.OK;
                    Close();
                    break;
            }
        }

        private void SaveExportInfo()
        {
            // Serialization is skipped when there are no rows, so no SyncInfo.dat is written for
            // an empty selection.
            if (this.mdtInfo != null && this.mdtInfo.Rows.Count > 0)
            {
                string fileName = ndFolder + @"\SyncInfo.dat";
                Common.Serialize(fileName, this.mdtInfo);
            }
        }

        private void DownloadComponents()
        {
            isDownloading = true;
            // When the driver folder and file already exist locally, the download is skipped: the
            // bar goes from 0 to 5 of 5 and installing starts straight from
            // EnvironmentCheck.downloadFileString. Otherwise DownloadSoft runs with
            // DownloadCallBack, which starts the install once the state is Finished.
            if (EnvironmentCheck.JudgeLocalDriverFolderExist() && EnvironmentCheck.JudgeLocalDriverFileExist())
            {
                this.pgbDownload.MaxValue = 5;
                this.pgbDownload.Value = 0;
                // DoEvents between the two values lets the bar visibly go from empty to full.
                Application.DoEvents();
                this.pgbDownload.Value = 5;
                Application.DoEvents();
                localPaths = new List<string>();
                localPaths.Add(EnvironmentCheck.downloadFileString);
                InstallComponents(localPaths);
            }
            else
            {
                localPaths = EnvironmentCheck.DownloadSoft(needSoftDownloadUrls, new HttpDownloadCallBack(this.DownloadCallBack));
            }
        }

        //安装组件
        private void InstallComponents(List<string> localPaths)
        {
            // Clears isDownloading first, so a Cancel from here on closes the form at once. For
            // each entry in localPaths it resets the bar to five units per path, for example a
            // maximum of 5 for one path, waits, sets the bar to 1, hides the size labels and runs
            // the driver install on a background thread.
            isDownloading = false;
            for (int i = 0; i < localPaths.Count; i++)
            {
                lblDownloadComponent.Text = LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Label.PrepareInstall", "正在准备安装必须的组件，请稍等 ...");
                this.pgbDownload.MaxValue = localPaths.Count * 5;
                this.pgbDownload.Value = 0;
                System.Windows.Forms.Application.DoEvents();
                Common.WaitSeconds(10000000);
                this.pgbDownload.Value = 1;
                lblFileSize.Visible = false;
                lblPercentage.Visible = false;
                System.Windows.Forms.Application.DoEvents();
                System.Threading.ThreadStart ts = null;
                if (ts == null)
                {
                    // The worker lists USB Android driver entries and, if the download folder
                    // exists and at least one entry is found, installs against the first entry
                    // using androidusb.INF and x64InstallProcess.exe from that folder. Up to three
                    // attempts are made, stopping at the first success; only the last one, when
                    // maxCountDown is 1, unzips the archive again before trying. The order is
                    // plain, plain, then unzip and install.
                    ts = delegate()
                    {
                        try
                        {
                            bool result = false;
                            if (Directory.Exists(EnvironmentCheck.downloadFolderString))
                            {
                                List<DriverInfo> drivers = DriverHelper.EnumUsbDriver(DriverHelper.GetAndroidDriverInfo(true));
                                if (drivers != null && drivers.Count > 0)
                                {
                                    int maxCountDown = 3;       //安装最多3次                          

                                    while (!result && maxCountDown > 0)
                                    {
                                        if (maxCountDown == 1)
                                        {
                                            ZipHelper.unzip(EnvironmentCheck.downloadFileString, EnvironmentCheck.downloadFolderString);
                                        }
                                        result = DriverHelper.InstallDriver(drivers[0], drivers[0].CurrentDevice.HardwareId, EnvironmentCheck.downloadFolderString + "\\androidusb.INF", EnvironmentCheck.downloadFolderString + "\\x64InstallProcess.exe");
                                        maxCountDown--;
                                        if (result)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            // A missing folder or device leaves result false, and any exception
                            // also reports false, so the UI gets one outcome from each worker.
                            InstallCompletedCallBack(result);
                        }
                        catch
                        {
                            InstallCompletedCallBack(false);
                        }
                        return;
                    };
                }
                Thread thread = new Thread(ts);

                // Marked as a background thread, so it does not keep the process running after the
                // form is gone.
                thread.IsBackground = true;
                thread.Start();
            }

        }

        //下载回调函数
        private void DownloadCallBack(DownLoadEventArgs args)
        {
            // The downloader may call this off the UI thread; in that case it re-invokes itself on
            // the UI thread and does nothing else. On the UI thread it first copies isCancel into
            // args.Cancel, which is how a Cancel click during the download reaches the downloader.
            ThreadInvoke callBackOnUi = null;
            ThreadInvoke closeAfterUnzipFailure = null;
            ThreadInvoke closeAfterDownloadFailure = null;
            ThreadInvoke closeOnCancel = null;

            if (this.InvokeRequired)
            {
                if (callBackOnUi == null)
                {
                    callBackOnUi = delegate()
                    {
                        DownloadCallBack(args);
                    };
                }
                this.Invoke(callBackOnUi);
            }
            else
            {
                args.Cancel = this.isCancel;

                // For every state except Timeout and Error, both byte counts are shown through
                // Common.FormatFileSize, and the bar's maximum is set to the total length.
                if (!(args.State == DownLoadState.Timeout || args.State == DownLoadState.Error))
                {
                    this.lblFileSize.Text = string.Format(LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Label.FileSize", "文件大小：{0}"), Common.FormatFileSize(args.Length));
                    this.lblPercentage.Text = string.Format(LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Label.FinishSize", "已完成：{0}"), Common.FormatFileSize(args.ReceiveLength));
                    // The bar works in raw bytes: a maximum of 1048576 with 524288 received shows
                    // it half full.
                    this.pgbDownload.MaxValue = (int)args.Length;
                    this.pgbDownload.Value = (int)args.ReceiveLength;
                }

                if (args.State == DownLoadState.Finished)
                {
                    // An unzip return of 1 counts as success and moves on to installing. Any other
                    // return removes the archive and the extracted folder, ignoring errors, and
                    // asks whether to retry: Yes restarts DownloadComponents, No sets isCancel and
                    // closes.
                    if (ZipHelper.unzip(EnvironmentCheck.downloadFileString, EnvironmentCheck.downloadFolderString) == 1)
                    {
                        InstallComponents(localPaths);
                    }
                    else
                    {
                        //解压失败
                        try
                        {
                            File.Delete(EnvironmentCheck.downloadFileString);
                            if (EnvironmentCheck.JudgeLocalDriverFolderExist())
                            {
                                Directory.Delete(EnvironmentCheck.downloadFolderString, true);
                            }
                        }
                        catch
                        {

                        }
                        DialogResult dr = System.Windows.Forms.MessageBox.Show(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.NetBreak", "由于网络原因,组件下载失败,您的Android可能无法正常使用\r\n\r\n是否重新下载?"), LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Info", "提示"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                        if (dr == System.Windows.Forms.DialogResult.Yes)
                        {
                            DownloadComponents();
                        }
                        else
                        {
                            this.isCancel = true;
                            if (this.InvokeRequired)
                            {
                                if (closeAfterUnzipFailure == null)
                                {
                                    closeAfterUnzipFailure = delegate()
                                    {
                                        this.Close();
                                    };
                                }
                                this.Invoke(closeAfterUnzipFailure);
                            }
                            else
                            {
                                this.Close();
                            }
                        }
                    }
                    return;
                }
                else if (args.State != DownLoadState.DownLoading && args.State != DownLoadState.Prepare && args.State != DownLoadState.Cancel && args.State != DownLoadState.Error)
                {
                    // Any state other than Finished, DownLoading, Prepare, Cancel and Error, for
                    // example Timeout, is treated as a network break and gets the same
                    // retry-or-close prompt.
                    DialogResult dr = System.Windows.Forms.MessageBox.Show(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.NetBreak", "由于网络原因,组件下载失败,您的Android可能无法正常使用\r\n\r\n是否重新下载?"), LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Info", "提示"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                    if (dr == System.Windows.Forms.DialogResult.Yes)
                    {
                        DownloadComponents();
                    }
                    else
                    {
                        this.isCancel = true;
                        this.isCancel = true;
                        if (this.InvokeRequired)
                        {
                            if (closeAfterDownloadFailure == null)
                            {
                                closeAfterDownloadFailure = delegate()
                                {
                                    this.Close();
                                };
                            }
                            this.Invoke(closeAfterDownloadFailure);
                        }
                        else
                        {
                            this.Close();
                        }
                    }
                    return;
                }
                else if (args.State == DownLoadState.Cancel)
                {
                    // A Cancel state, which follows once args.Cancel was raised from isCancel,
                    // marks the run cancelled and closes the form.
                    this.isCancel = true;
                    if (this.InvokeRequired)
                    {
                        if (closeOnCancel == null)
                        {
                            closeOnCancel = delegate()
                            {
                                this.Close();
                            };
                        }
                        this.Invoke(closeOnCancel);
                    }
                    else
                    {
                        this.Close();
                    }
                }
            }
        }

        private void InstallCompletedCallBack(bool installResult)
        {
            // Moves to the UI thread in the same way as DownloadCallBack. On failure Next stays
            // disabled and the user may retry, which starts a fresh InstallComponents pass over
            // the same localPaths, or quit, which sets isCancel and closes. On success the bar is
            // filled and Next is enabled, so the next click moves to step 4.
            ThreadInvoke th = null;

            if (this.InvokeRequired)
            {
                if (th == null)
                {
                    th = delegate()
                    {
                        InstallCompletedCallBack(installResult);
                    };
                }
                this.Invoke(th);
            }
            else
            {
                if (!installResult)
                {
                    this.btnNext.Enabled = false;
                    DialogResult dr = System.Windows.Forms.MessageBox.Show(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.DriverBreak", "对不起,Android驱动安装失败。在驱动安装过程中,请不要拔出您的手机。\r\n\r\n如果没有安装该驱动,您的手机无法正常使用。是否重新安装?"), LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Info", "提示"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                    if (dr == System.Windows.Forms.DialogResult.Yes)
                    {
                        InstallComponents(localPaths);
                    }
                    else
                    {
                        this.isCancel = true;
                        this.Close();
                    }
                }
                else
                {
                    //安装成功
                    this.lblDownloadComponent.Text = LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Label.InstallSucceed", "组件安装成功，请单击“下一步”继续");
                    this.pgbDownload.Value = this.pgbDownload.MaxValue;
                    this.btnNext.Enabled = true;
                }
            }
        }

        #endregion
        #region Event

        private void Connect(object sender, EventArgs args)
        {
            // Connect and DisConnect act only at step 4, switching Next and the phone picture with
            // the connection state; at other steps a connection change does nothing here.
            if (this.mintStep == 4)
            {
                this.btnNext.Enabled = true;
                this.pic4.Image = Resources.android_connected;
            }
        }

        private void DisConnect(object sender, EventArgs args)
        {
            if (this.mintStep == 4)
            {
                this.btnNext.Enabled = false;
                this.pic4.Image = Resources.android_disconnected;
            }
        }

        private void ConnectedEvent(object sender, EventArgs args)
        {
            // Chooses the handler from ndMobile.IsConnected at the moment the event fires, not
            // from the event arguments, and runs it on the UI thread through Invoke when the event
            // comes from another thread.
            if (ndMobile.IsConnected)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new ConnectDelegate(this.Connect), new object[] { sender, args });
                }
                else
                {
                    this.Connect(sender, args);
                }
            }
            else
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new ConnectDelegate(this.DisConnect), new object[] { sender, args });
                }
                else
                {
                    this.DisConnect(sender, args);
                }
            }
        }

        private void ExportSubProgress(object sender, SyncProgressEventArgs args)
        {
            // Scales Step against Total into 0 to 100 with integer math, multiplying first: Step 3
            // of Total 8 gives 300 / 8 = 37. A Total of 0 divides by 1 instead of by zero. When
            // the run is cancelled, it shows the cancelling text and sets args.Interrupt instead.
            if (!isCancel)
            {
                pgbSub.MaxValue = 100;
                pgbSub.Value = 100 * args.Step / (args.Total == 0 ? 1 : args.Total);
                lblSub.Text = args.Text;
            }
            else
            {
                lblSub.Text = LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.CancelExport", "正在取消导出 ...");
                args.Interrupt = true;
            }
            // Lets pending paint and click messages run between progress reports, which is how a
            // Cancel click can be seen while exporting.
            Application.DoEvents();
        }

        private void ExportMainProgress(object sender, SyncProgressEventArgs args)
        {
            // Uses the same percentage rule as ExportSubProgress. It cancels the export when
            // isCancel is set or when the phone is no longer connected, and tells the user in the
            // second case.
            pgbMain.MaxValue = 100;
            pgbMain.Value = 100 * args.Step / (args.Total == 0 ? 1 : args.Total);  //（当前进度数/总数）* 100
            lblMain.Text = args.Text;
            Application.DoEvents();
            // here you can interrupt th export process.
            if (isCancel)
            {
                args.Cancel = true;
            }
            if (!this.ndMobile.IsConnected)
            {
                args.Cancel = true;
                System.Windows.Forms.MessageBox.Show(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.ExportDataBreak", "Android手机已经断开连接，数据导出中断！"), LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Info", "提示"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        private void ExportCompleted(object sender, SyncCompletedEventArgs args)
        {
            // A completed run fills both bars, pauses one second so the full bars are seen, and
            // returns OK, which makes ShowDialog hand ndFolder back. A cancelled run shows the
            // failure message and returns Cancel, which makes FormClosing delete ndFolder.
            if (!args.IsCancel)
            {
                pgbSub.Value = 100;
                pgbMain.Value = 100;
                Application.DoEvents();
                System.Threading.Thread.Sleep(1000);
                DialogResult = DialogResult.OK;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.ExportFail", "Android数据导出失败"), LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Info", "提示"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                DialogResult = DialogResult.Cancel;
            }
            Close();
        }

        #endregion

        #region ndButton

        private void btnSelectAll_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in this.lvwExport.Items)
            {
                item.Checked = true;
            }
        }

        private void btnSelectNon_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in this.lvwExport.Items)
            {
                item.Checked = false;
            }
        }

        private void btnSelectInv_Click(object sender, System.EventArgs e)
        {
            // Toggles every row, so two presses restore the original selection.
            foreach (ListViewItem item in this.lvwExport.Items)
            {
                item.Checked = !item.Checked;
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // At step 4 an empty selection is refused, so the export step never starts with
            // nothing queued.
            if (mintStep == 4 && this.lvwExport.CheckedItems.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.NoExportItem", "没有可导的出数据项！"), LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Info", "提示"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            // Advances one step, shows its panel and runs its work; from step 2, for example, this
            // enters step 3 and starts the download.
            mintStep++;
            this.SwitchViewPanel();
            this.DoNext();
        }

        private void nd_btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult dr = System.Windows.Forms.MessageBox.Show(LanguageManager.GetInstance().GetString("iPhoneSyncGuide.Message.CancelOperation", "是否要放弃进行一键转机？"), LanguageManager.GetInstance().GetString("AndroidSyncGuide.Message.Info", "提示"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
            // After confirmation, a click during an active download at step 3 only raises isCancel
            // and returns; the next DownloadCallBack passes it to the downloader, whose Cancel
            // state then closes the form. Every other case closes at once with a Cancel result,
            // which deletes ndFolder.
            if (dr == System.Windows.Forms.DialogResult.Yes)
            {
                if (this.mintStep == 3)
                {
                    if (isDownloading)
                    {
                        isCancel = true;
                        return;
                    }
                }
                isCancel = true;
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
        }

        /// <summary>
        /// Matches the Connect and DisConnect signature, so ConnectedEvent can forward sender and
        /// args through Invoke.
        /// </summary>
        private delegate void ConnectDelegate(object sender, EventArgs args);


        #endregion

        private void AndroidExportForm_Shown(object sender, EventArgs e)
        {
            // Keeps Next disabled while the wizard is still waiting for a device.
            if (mintStep == 1)
            {
                btnNext.Enabled = false;
            }
        }

        private void AndroidExportForm_Resize(object sender, EventArgs e)
        {
            // Recomputes the form's region from the background image on every resize, so the
            // borderless window's shape follows its new size.
            MobileSyncGuide.BitmapRegion.CreateControlRegion(this, this.ndGuiBackground);
        }

        #region MyHelper
        /// <summary>
        /// Parameterless delegate that the callbacks use to run their work on the UI thread through
        /// Invoke.
        /// </summary>
        private delegate void ThreadInvoke();

        //侦测Driver
        private void FrmMsg_OnDriverDetect(DriverInfo driInfo)
        {
            // Reacts only at step 1 and only to Android drivers. It jumps to step 4 when
            // components are ready, or to step 2 to offer the download; DoNext does no work at
            // either step, so the user still clicks Next to go on.
            if (mintStep == 1 && driInfo.DriverType == DriverType.Android)
            {
                if (EnvironmentCheck.ComponentOK())     //环境检查完成
                {
                    mintStep = 4;
                }
                else
                {
                    mintStep = 2;
                }
                SwitchViewPanel();
                DoNext();
            }
        }

        #endregion
    }
}

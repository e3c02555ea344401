/*
 * A Windows Forms wizard for adding a solution to Subversion, plus small helpers for target paths,
 * editor line markers, open-solution checks and pending-change rows. The wizard keeps one instance
 * of each page control, docks them all hidden in one panel, and shows one at a time through
 * CurrentPage. It holds no workflow logic: a controller reads user input through properties that
 * forward to the pages, listens to the re-raised events, and pushes results back with the Show,
 * Set and Enable methods. Each event is raised through SafeCallback.Invoke together with
 * ShowErrorMessageBox. The other classes are independent of the wizard and of each other.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ManagedSVN;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class AddSolutionWizard : Form, IAddSolutionWizard
	{
        /// <summary>
        /// Maps each WizardPages value to its page; GetPage indexes this directly, so a kind with
        /// no entry, such as None, throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<WizardPages, BasePage> pages;
        private readonly ValidateSolutionPage validateSolutionPage;
        private readonly SetWorkingCopyPage setWorkingCopyPage;
        private readonly RepositoryTypePage repositoryTypePage;
        private readonly NewRepositoryPage newRepositoryPage;
        private readonly ExistingRepositoryPage existingRepositoryPage;
        private readonly ConfirmationPage confirmationPage;
        private readonly ImportPage importPage;
        private readonly FinishPage finishPage;
        /// <summary>
        /// Starts as WizardPages.None until the controller first sets CurrentPage; only the
        /// CurrentPage setter changes it.
        /// </summary>
        private WizardPages currentPage;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel panButtons;
        private System.Windows.Forms.Panel panPageArea;
        private System.Windows.Forms.GroupBox grpButtonSplitter;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Label lblSubcaption;
        private System.Windows.Forms.GroupBox grpCaptionSplitter;
        private System.Windows.Forms.Panel panCaption;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Starts as an empty array so the getter returns an empty list, not null, until a caller
        /// assigns one.
        /// </summary>
        private string[] unexistingRepoFolders = new string[0];

        public AddSolutionWizard()
		{
			InitializeComponent();

            currentPage = WizardPages.None;

            pages = new Dictionary<WizardPages, BasePage>();
            // Each page is kept both in the dictionary, for switching by kind, and in a typed
            // field, which the forwarding properties and methods below use.
            pages[WizardPages.ValidateSolution] = validateSolutionPage = new ValidateSolutionPage();
            pages[WizardPages.SetWorkingCopyRoot] = setWorkingCopyPage = new SetWorkingCopyPage();
            pages[WizardPages.SetRepositoryType] = repositoryTypePage = new RepositoryTypePage();
            pages[WizardPages.SetNewRepository] = newRepositoryPage = new NewRepositoryPage();
            pages[WizardPages.SetExistingRepository] = existingRepositoryPage = new ExistingRepositoryPage();
            pages[WizardPages.Confirm] = confirmationPage = new ConfirmationPage();
            pages[WizardPages.Import] = importPage = new ImportPage();
            pages[WizardPages.Finish] = finishPage = new FinishPage();

            // Layout is suspended while the pages are added, so the panel lays out once at
            // ResumeLayout. All pages start hidden, and only the CurrentPage setter makes one
            // visible.
            panPageArea.SuspendLayout();
            foreach (BasePage page in pages.Values)
            {
                page.Visible = false;
                page.Dock = DockStyle.Fill;
                panPageArea.Controls.Add(page);
            }
            panPageArea.ResumeLayout();

            // Page events are caught here and re-raised as this form's own events, so the
            // controller subscribes only to the wizard.
            this.validateSolutionPage.ManualWcRootSetupChecked += OnManualWcRootSetupChecked;
            this.validateSolutionPage.MultipleWcRootReadMoreClicked += OnMultipleWcRootReadMoreClicked;
            this.setWorkingCopyPage.WcRootBrowseClicked += OnWcRootBrowseClicked;
            this.existingRepositoryPage.RepoBrowserClicked += OnRepoBrowserClicked;
        }

        /// <remarks>Clean up any resources being used.</remarks>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when non-null and only on an explicit Dispose, not from
            // the finalizer path.
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Next is the AcceptButton, so Enter presses Next. Cancel is both
        /// CancelButton and DialogResult.Cancel, so Esc or a click closes the modal dialog without
        /// any handler here.
        /// </summary>
        private void InitializeComponent()
        {
            this.panButtons = new System.Windows.Forms.Panel();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panPageArea = new System.Windows.Forms.Panel();
            this.grpButtonSplitter = new System.Windows.Forms.GroupBox();
            this.grpCaptionSplitter = new System.Windows.Forms.GroupBox();
            this.panCaption = new System.Windows.Forms.Panel();
            this.lblSubcaption = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            this.panButtons.SuspendLayout();
            this.panCaption.SuspendLayout();
            this.SuspendLayout();
            // 
            // panButtons
            // 
            this.panButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.panButtons.Controls.Add(this.btnPrevious);
            this.panButtons.Controls.Add(this.btnNext);
            this.panButtons.Controls.Add(this.btnCancel);
            this.panButtons.Location = new System.Drawing.Point(171, 318);
            this.panButtons.Name = "panButtons";
            this.panButtons.Size = new System.Drawing.Size(317, 32);
            this.panButtons.TabIndex = 0;
            // 
            // btnPrevious
            // 
            this.btnPrevious.Location = new System.Drawing.Point(79, 5);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(76, 23);
            this.btnPrevious.TabIndex = 0;
            this.btnPrevious.Text = "< &Back";
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(157, 5);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(76, 23);
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = "&Next >";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(241, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // panPageArea
            // 
            this.panPageArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.panPageArea.Location = new System.Drawing.Point(8, 64);
            this.panPageArea.Name = "panPageArea";
            this.panPageArea.Size = new System.Drawing.Size(480, 238);
            this.panPageArea.TabIndex = 2;
            // 
            // grpButtonSplitter
            // 
            this.grpButtonSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpButtonSplitter.Location = new System.Drawing.Point(0, 310);
            this.grpButtonSplitter.Name = "grpButtonSplitter";
            this.grpButtonSplitter.Size = new System.Drawing.Size(500, 2);
            this.grpButtonSplitter.TabIndex = 1;
            this.grpButtonSplitter.TabStop = false;
            // 
            // grpCaptionSplitter
            // 
            this.grpCaptionSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpCaptionSplitter.Location = new System.Drawing.Point(0, 56);
            this.grpCaptionSplitter.Name = "grpCaptionSplitter";
            this.grpCaptionSplitter.Size = new System.Drawing.Size(500, 2);
            this.grpCaptionSplitter.TabIndex = 3;
            this.grpCaptionSplitter.TabStop = false;
            // 
            // panCaption
            // 
            this.panCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.panCaption.BackColor = System.Drawing.Color.White;
            this.panCaption.Controls.Add(this.lblSubcaption);
            this.panCaption.Controls.Add(this.lblCaption);
            this.panCaption.Location = new System.Drawing.Point(0, 0);
            this.panCaption.Name = "panCaption";
            this.panCaption.Size = new System.Drawing.Size(496, 56);
            this.panCaption.TabIndex = 4;
            // 
            // lblSubcaption
            // 
            this.lblSubcaption.Location = new System.Drawing.Point(32, 24);
            this.lblSubcaption.Name = "lblSubcaption";
            this.lblSubcaption.Size = new System.Drawing.Size(448, 16);
            this.lblSubcaption.TabIndex = 1;
            this.lblSubcaption.Text = "Description";
            // 
            // lblCaption
            // 
            this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.lblCaption.Location = new System.Drawing.Point(16, 8);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(464, 16);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = "Caption";
            // 
            // AddSolutionWizard
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(496, 358);
            this.ControlBox = false;
            this.Controls.Add(this.panCaption);
            this.Controls.Add(this.grpCaptionSplitter);
            this.Controls.Add(this.grpButtonSplitter);
            this.Controls.Add(this.panPageArea);
            this.Controls.Add(this.panButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(504, 360);
            this.Name = "AddSolutionWizard";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Solution to Subversion";
            this.panButtons.ResumeLayout(false);
            this.panCaption.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Switching pages shows the new page, hides the old one, moves focus and refreshes the
        /// caption area and the Next button text. Assigning the current value again does nothing.
        /// </summary>
        public WizardPages CurrentPage
        {
            get
            {
                return currentPage;
            }

            set
            {
                if (currentPage != value)
                {
                    // The new page is made visible before the old one is hidden.
                    BasePage page = GetPage(value);
                    page.Visible = true;

                    // The previous page is hidden only when its value is non-negative.
                    if (currentPage >= 0)
                        GetPage(currentPage).Visible = false;

                    // Focus goes to Next first, so it does not stay in the page just hidden. It
                    // then moves into the new page only if that page is a tab stop.
                    btnNext.Select();

                    currentPage = value;

                    if (page.TabStop)
                        page.Select();

                    // Every page must implement IWizardPage, or this cast throws
                    // InvalidCastException.
                    UpdateControls((IWizardPage)page);
                }
            }

        }

        private BasePage GetPage(WizardPages kind)
        {
            return pages[kind];
        }

        /// <summary>
        /// Copies the page's caption, description and Next button caption. The Back and Cancel
        /// texts never change.
        /// </summary>
        private void UpdateControls(IWizardPage page)
        {
            lblCaption.Text = page.PageCaption;
            lblSubcaption.Text = page.PageDescription;

            btnNext.Text = page.NextButtonCaption;
        }

        /// <summary>
        /// With no subscriber, Back does nothing; page navigation is left to the BackClicked
        /// handler.
        /// </summary>
        private void btnPrevious_Click(object sender, System.EventArgs e)
        {
            if (BackClicked != null)
                SafeCallback.Invoke(BackClicked, ShowErrorMessageBox);
        }

        /// <summary>
        /// Like Back: Next only raises NextClicked, and the subscriber decides which page to show
        /// or whether to close.
        /// </summary>
        private void btnNext_Click(object sender, System.EventArgs e)
        {
            if (NextClicked != null)
                SafeCallback.Invoke(NextClicked, ShowErrorMessageBox);
        }

        /// <summary>
        /// This and the next three properties store nothing in the form; they read and write the
        /// controls of the matching page.
        /// </summary>
        public string WcRoot
        {
            get
            {
                return setWorkingCopyPage.WcRoot;
            }
            set
            {
                setWorkingCopyPage.WcRoot = value;
            }
        }

        public string NewRepositoryLocation
        {
            get
            {
                return newRepositoryPage.NewRepositoryLocation;
            }
            set
            {
                newRepositoryPage.NewRepositoryLocation = value;
            }
        }

        public bool CreateNewRepo
        {
            get
            {
                return repositoryTypePage.CreateNewRepo;
            }
            set
            {
                repositoryTypePage.CreateNewRepo = value;
            }
        }

        public string ExistingRepositoryURL
        {
            get
            {
                return existingRepositoryPage.ExistingRepositoryURL;
            }
            set
            {
                existingRepositoryPage.ExistingRepositoryURL = value;
            }
        }

        public string[] UnexistingRepoFolders
        {
            get
            {
                return unexistingRepoFolders;
            }
            set
            {
                unexistingRepoFolders = value;
            }
        }

        /// <summary>
        /// Returns the message from the page that matches the current repository choice: the
        /// new-repository page when CreateNewRepo is true, otherwise the existing-repository page.
        /// </summary>
        public string Message
        {
            get
            {
                if (repositoryTypePage.CreateNewRepo)
                    return newRepositoryPage.Message;
                return existingRepositoryPage.Message;
            }
        }

        public bool ManualWcRootSetup
        {
            get { return this.validateSolutionPage.ManualWcRootSetup; }
        }

        /// <summary>
        /// Raised from page events or buttons on the UI thread; every handler runs through
        /// SafeCallback.Invoke with ShowErrorMessageBox.
        /// </summary>
        public event MethodInvoker ManualWcRootSetupChecked;
        public event MethodInvoker RepoBrowserClicked;
        public event MethodInvoker WcRootBrowseClicked;
        public event MethodInvoker NextClicked;
        public event MethodInvoker BackClicked;
        public event MethodInvoker MultipleWcRootReadMoreClicked;

        private void OnManualWcRootSetupChecked()
        {
            if (this.ManualWcRootSetupChecked != null)
                SafeCallback.Invoke(this.ManualWcRootSetupChecked, ShowErrorMessageBox);
        }

        private void OnMultipleWcRootReadMoreClicked()
        {
            if (MultipleWcRootReadMoreClicked != null)
                SafeCallback.Invoke(MultipleWcRootReadMoreClicked, ShowErrorMessageBox);
        }

        private void OnWcRootBrowseClicked()
        {
            if (WcRootBrowseClicked != null)
                SafeCallback.Invoke(WcRootBrowseClicked, ShowErrorMessageBox);
        }

        private void OnRepoBrowserClicked()
        {
            if (RepoBrowserClicked != null)
                SafeCallback.Invoke(RepoBrowserClicked, ShowErrorMessageBox);
        }

        public DialogResult ShowModalDialog(IWin32Window owner)
        {
            return this.ShowDialog(owner);
        }

        /// <summary>
        /// Setting DialogResult on a form shown with ShowDialog closes it, and ShowModalDialog then
        /// returns OK.
        /// </summary>
        public void CloseDialog()
        {
            this.DialogResult = DialogResult.OK;
        }

        public void SetRepositoryUrlList(string[] urls, bool selectFirst)
        {
            existingRepositoryPage.SetRepositoryUrlList(urls, selectFirst);
        }

        public void ShowErrorMessageBox(string message)
        {
            MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true only when the user picks Yes; No or closing the box gives false.
        /// </summary>
        public bool ShowWarningMessageBox(string message)
        {
            DialogResult result = MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            return result == DialogResult.Yes;
        }

        /// <summary>
        /// Shows the credentials dialog owned by this form, starting from initialCreds, and returns
        /// whatever that dialog returns.
        /// </summary>
        public SimpleCredentials DoSimpleAuth(string realm, SimpleCredentials initialCreds)
        {
            return SimpleAuthDialog.AskSimpleCredentials(this, realm, initialCreds);
        }

        public void ShowResultLogs(string prompt, params string[] messages)
        {
            finishPage.ShowResultLogs(prompt, messages);
        }

        public void SetResultStatus(string message, bool failed)
        {
            finishPage.SetResultStatus(message, failed);
        }

        /// <summary>
        /// Each button is enabled only when its flag is set. For example, Previous | Next enables
        /// Back and Next and disables Cancel.
        /// </summary>
        public void EnableWizardButtons(WizardButtons buttons)
        {
            btnPrevious.Enabled = (buttons & WizardButtons.Previous) != 0;
            btnNext.Enabled = (buttons & WizardButtons.Next) != 0;
            btnCancel.Enabled = (buttons & WizardButtons.Cancel) != 0;
            // When the check finds no focused control in the form and Next is enabled, focus goes
            // to Next, so Enter still works after a focused button is disabled.
            if (Win32.GetFocused(this) == null && btnNext.Enabled)
                btnNext.Focus();
        }

        /// <summary>
        /// Only passes the values on; the confirmation page builds its own text from them.
        /// </summary>
        public void SetupConfirmPage(bool newRepo, string wcRoot, string repositoryLocation, string[] unexisting)
        {
            confirmationPage.UpdateMessage(newRepo, wcRoot, repositoryLocation, unexisting);
        }

        public void ShowMultipleWcRootWarning(string[] roots)
        {
            this.validateSolutionPage.ShowMultipleWcRootWarning(roots);
        }

        public void ShowWcRootError(bool fatal, string prompt, params string[] messages)
        {
            setWorkingCopyPage.ShowWcRootError(fatal, prompt, messages);
        }

        public void HideWcRootError()
        {
            setWorkingCopyPage.HideWcRootError();
        }

        public void ShowRepoUrlVerificationProgress(bool show)
        {
            existingRepositoryPage.ShowRepoUrlVerificationProgress(show);
        }

        /// <summary>
        /// Each time the form becomes visible, the setter's focus order is repeated: Next first,
        /// then the current page if it is a tab stop. No page is selected while currentPage is
        /// still None.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                btnNext.Select();

                if (currentPage != WizardPages.None && GetPage(currentPage).TabStop)
                {
                    GetPage(currentPage).Select();
                }
            }
        }
    }

    /// <summary>
    /// Immutable pair of a path and its TargetKind, with an optional flag that marks the main
    /// target.
    /// </summary>
    public class Target
    {
        public readonly string Path;
        public readonly TargetKind Kind;
        public readonly bool IsMain;

        public Target(string path, TargetKind kind, bool isMain = false)
        {
            Path = path;
            Kind = kind;
            IsMain = isMain;
        }

        /// <summary>
        /// Keeps the input order, one path per target. A null array throws when Length is read.
        /// </summary>
        public static string[] ToPathArray(Target[] targets)
        {
            List<string> paths = new List<string>(targets.Length);

            foreach (Target target in targets)
                paths.Add(target.Path);

            return paths.ToArray();
        }

        /// <summary>
        /// Delegates to PathWoodT, keyed by each target's Path through GetTargetPath, and returns
        /// its GetWoodRoots result.
        /// </summary>
        public static Target[] GetRoots(Target[] targets)
        {
            var wood = new PathWoodT<Target>(targets, GetTargetPath);

            return wood.GetWoodRoots();
        }

        static private string GetTargetPath(Target target)
        {
            return target.Path;
        }
    }

    /// <summary>
    /// A Hashtable whose keys are compared with StringComparer.InvariantCultureIgnoreCase, so "Src"
    /// and "src" address the same entry.
    /// </summary>
    public class CaseInsensitiveHashtable : System.Collections.Hashtable
    {
        public CaseInsensitiveHashtable()
            : base(StringComparer.InvariantCultureIgnoreCase)
        {}

        public CaseInsensitiveHashtable(int capacity)
            : base(capacity, StringComparer.InvariantCultureIgnoreCase)
        {}
    }

    /// <summary>
    /// Tracks one line range that only ever grows. A value of -1 in either bound means no range is
    /// recorded yet.
    /// </summary>
    public class IncrementalMarkerHolder
    {
        /// <summary>
        /// Returns true when the stored range changed. The first call stores the range as given;
        /// later calls only widen it. For example, (10,20) then (5,15) gives 5..20 and true, and a
        /// later (6,18) returns false.
        /// </summary>
        public bool Update(int startLine, int stopLine)
        {
            bool result = false;

            // Either bound being negative means empty, so a call with a negative bound keeps the
            // holder empty and the next call replaces the range outright.
            if (this.startLine < 0 || this.stopLine < 0)
            {
                this.startLine = startLine;
                this.stopLine = stopLine;
                result = true;
            }
            else
            {
                if (startLine < this.startLine)
                {
                    this.startLine = startLine;
                    result = true;
                }

                if (stopLine > this.stopLine)
                {
                    this.stopLine = stopLine;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty array while no range is recorded, otherwise exactly one
        /// IncrementalChange marker that spans startLine to stopLine.
        /// </summary>
        public PriveLix.VS.Interface.Marker[] GetMarkers()
        {
            if (this.startLine < 0 || this.stopLine < 0)
                return new PriveLix.VS.Interface.Marker[0];

            return new PriveLix.VS.Interface.Marker[] {
                new PriveLix.VS.Interface.Marker(PriveLix.VS.Interface.MarkerType.IncrementalChange, this.startLine, this.stopLine, -1, -1, null)
            };
        }

        private int startLine = -1;
        private int stopLine = -1;
    }

    /// <summary>
    /// Keeps markers per text buffer in two tables: full marker arrays stored by UpdateMarkers, and
    /// incremental holders created on demand.
    /// </summary>
    public class MarkerHolder : IMarkerHolder
    {
        /// <summary>
        /// With incrementalOnly true, the full markers stay cached and only the incremental range
        /// is dropped. With false, both go. Removing a buffer that is absent does nothing.
        /// </summary>
        public void CleanupMarkers(PriveLix.VS.Interface.ITextBuffer textBuffer, bool incrementalOnly)
        {
            if (incrementalOnly == false)
                this.cache.Remove(textBuffer);

            this.incremental.Remove(textBuffer);
        }

        public void UpdateMarkers(PriveLix.VS.Interface.ITextBuffer textBuffer, PriveLix.VS.Interface.Marker[] markers)
        {
            // Replaces any earlier array for this buffer; the array is stored, not merged.
            this.cache[textBuffer] = markers;
        }

        /// <summary>
        /// A buffer with no stored markers gets an empty array, never null.
        /// </summary>
        public PriveLix.VS.Interface.Marker[] GetMarkers(PriveLix.VS.Interface.ITextBuffer textBuffer)
        {
            if (this.cache.ContainsKey(textBuffer))
                return (PriveLix.VS.Interface.Marker[]) this.cache[textBuffer];

            return new PriveLix.VS.Interface.Marker[0];
        }

        /// <summary>
        /// Reading also creates and stores an empty holder for an unknown buffer; it returns no
        /// markers until an update.
        /// </summary>
        public PriveLix.VS.Interface.Marker[] GetIncrementalMarkers(PriveLix.VS.Interface.ITextBuffer textBuffer)
        {
            return GetIncrementalHolder(textBuffer).GetMarkers();
        }

        /// <summary>
        /// Widens this buffer's range as IncrementalMarkerHolder.Update does and returns whether it
        /// changed, for example so a caller can skip redrawing.
        /// </summary>
        public bool UpdateIncrementalMarkers(PriveLix.VS.Interface.ITextBuffer textBuffer, int startLine, int stopLine)
        {
            return GetIncrementalHolder(textBuffer).Update(startLine, stopLine);
        }

        private IncrementalMarkerHolder GetIncrementalHolder(PriveLix.VS.Interface.ITextBuffer textBuffer)
        {
            if (this.incremental.ContainsKey(textBuffer))
                return (IncrementalMarkerHolder) this.incremental[textBuffer];

            IncrementalMarkerHolder result = new IncrementalMarkerHolder();
            this.incremental[textBuffer] = result;

            return result;
        }

        private System.Collections.Hashtable cache = new System.Collections.Hashtable();
        private System.Collections.Hashtable incremental = new System.Collections.Hashtable();
    }

    /// <summary>
    /// Static checks of the fields of an open-solution dialog. VerifyNameLocation returns only a
    /// flag. VerifyDialogFields also marks the field and tells the user.
    /// </summary>
    public class OpenSolutionVerificator
    {
        /// <summary>
        /// All three checks must pass: the trimmed location is a rooted, parseable path; the name
        /// is non-empty with no invalid path characters; and location joined with name is a valid
        /// rooted path. For example, "C:\src" with "App" passes, while "src" with "App" fails
        /// because the location is relative.
        /// </summary>
        public static bool VerifyNameLocation(IOpenSolutionDialog dialog)
        {
            string solutionLocation = dialog.SolutionLocation.Trim();
            if (!VerifyPath(solutionLocation))
                return false;

            string solutionName = dialog.SolutionName.Trim();
            if (solutionName.Length == 0 || solutionName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                return false;

            string solutionRoot = System.IO.Path.Combine(solutionLocation, solutionName);
            if (!VerifyPath(solutionRoot))
                return false;

            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first hard error. The URL, an empty root and
        /// a root that is a file each mark the field, show an error box and return false. A missing
        /// location or a non-empty root folder only asks Yes/No, and a Yes continues to the next
        /// check.
        /// </summary>
        public static bool VerifyDialogFields(IOpenSolutionDialog dialog, PriveLix.VS.Interface.IVisualStudio visualStudio)
        {
            // Errors are cleared first, so only the problem found in this pass stays marked.
            dialog.ClearErrors();

            string repoUrl = dialog.RepositoryURL.Trim();
            string solutionLocation = dialog.SolutionLocation.Trim();
            string solutionName = dialog.SolutionName.Trim();

            string solutionRoot = System.IO.Path.Combine(solutionLocation, solutionName);

            if (repoUrl.Length == 0)
            {
                string message = OpenSolutionPrompts.RepoLocationIsNotSpecified();
                dialog.SetError(OpenSolutionDialogField.RepositoryUrl, message);
                dialog.ShowErrorMessageBox(message);

                return false;
            }

            // Path.Combine returns the other part when one part is empty, so this is true only
            // when both the location and the name are empty after trimming.
            if (solutionRoot.Length == 0)
            {
                string message = OpenSolutionPrompts.WcRootIsNotSpecified();
                dialog.SetError(OpenSolutionDialogField.WorkingCopyRoot, message);
                dialog.ShowErrorMessageBox(message);

                return false;
            }

            if (System.IO.File.Exists(solutionRoot))
            {
                string message = OpenSolutionPrompts.WcRootIsAFile();
                dialog.SetError(OpenSolutionDialogField.WorkingCopyRoot, message);
                dialog.ShowErrorMessageBox(message);

                return false;
            }

            // Tests the location folder, not the combined root. It asks rather than fails, so a
            // Yes lets validation go on.
            if (System.IO.Directory.Exists(solutionLocation) == false)
            {
                string message = OpenSolutionPrompts.WcRootDoesNotExist();
                dialog.SetError(OpenSolutionDialogField.WorkingCopyRoot, message);
                if (!dialog.ShowYesNoMessageBox(message))
                    return false;
            }

            // A root folder that does not exist yet passes; only an existing folder with content
            // asks for confirmation.
            if (System.IO.Directory.Exists(solutionRoot) && !PriveLix.Utils.FileUtils.IsDirectoryEmpty(solutionRoot))
            {
                string message = OpenSolutionPrompts.WcRootIsNotEmpty();
                dialog.SetError(OpenSolutionDialogField.WorkingCopyRoot, message);
                if (!dialog.ShowYesNoMessageBox(message))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// GetFullPath is called only so that malformed paths throw; its result is discarded, and
        /// any exception gives false. A path that parses but is relative, such as "src", also gives
        /// false.
        /// </summary>
        static private bool VerifyPath(string path)
        {
            try
            {
                System.IO.Path.GetFullPath(path);

                if (!System.IO.Path.IsPathRooted(path))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// One row of a pending-changes list. Title, path, item image, indent, folder flag and style
    /// are fixed at construction; Tooltip, StatusImageIndex and RawStatus can be changed later to
    /// refresh the row in place.
    /// </summary>
    public class PendingChangesItem : PriveLix.VS.Interface.IPendingChangesItem
    {
        public PendingChangesItem(string title, string fullPath, RawStatus rawStatus, int itemImageIndex, string tooltip,
            int statusImageIndex, int indent, bool isFolder, PriveLix.VS.Interface.PendingChangesItemStyle style)
        {
            this.Title = title;
            this.FullPath = fullPath;
            this.RawStatus = rawStatus;
            this.Tooltip = tooltip;
            this.StatusImageIndex = statusImageIndex;
            this.ItemImageIndex = itemImageIndex;
            this.IndentCount = indent;
            this.IsFolder = isFolder;
            this.Style = style;
        }

        #region IPendingChangesItem Members

        public string Title
        {
            get;
            private set;
        }

        public string FullPath
        {
            get;
            private set;
        }

        public string Tooltip
        {
            get;
            set;
        }

        public int StatusImageIndex
        {
            get;
            set;
        }

        public int ItemImageIndex
        {
            get;
            private set;
        }

        public int IndentCount
        {
            get;
            private set;
        }

        public bool IsFolder
        {
            get;
            private set;
        }

        public PriveLix.VS.Interface.PendingChangesItemStyle Style
        {
            get;
            private set;
        }

        public RawStatus RawStatus
        {
            get;
            set;
        }

        /// <summary>
        /// A null item gives false. Otherwise paths are compared with ordinal, case-sensitive
        /// string equality, so paths that differ only in letter case are not equal.
        /// </summary>
        public bool ArePathsEqual(PriveLix.VS.Interface.IPendingChangesItem item)
        {
            if (item == null)
                return false;

            return this.FullPath == item.FullPath;
        }
        #endregion
    }
}

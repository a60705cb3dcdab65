/*
 * Runs a borderless updater window: half a second after loading, it fetches update information
 * from Server.Rxml and compares its version with the version saved in the user settings. If they
 * differ, items of type "0" are listed in a grid as messages and all other items are kept in a
 * pending list. Clicking the update label downloads the pending files one at a time: each
 * completed download calls task again until none remain. The new version is saved only after every
 * download has finished, and the close button is disabled while downloads run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using update_mitavan.Properties;

namespace update_mitavan
{
    public class Update : Form
    {
        #region 酷炫的无窗体拖动
        /// <summary>
        /// Used with the two constants below: Windows treats the press as a press on a title bar,
        /// so the borderless form can be dragged.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        private const int WM_NCLBUTTONDOWN = 0xA1; //定义按下鼠标左键的消息。
        private const int HT_CAPTION = 0x2;
        #endregion
        #region 属性

        /// <summary>
        /// Filled by query with every item whose Type is not "0". Each started download removes its
        /// item, so the list also tracks which work remains.
        /// </summary>
        private List<Item> ils = new List<Item>();//下载列表
        /// <summary>
        /// Set by query. Its Version is written to the settings only when updating completes, so a
        /// failed run offers the same update again next time.
        /// </summary>
        private Uvxml uv;
        /// <summary>
        /// Created on each update click and disposed after the last download or after the first
        /// failure.
        /// </summary>
        private WebClient wc;
        #endregion
        #region 控件
        private IContainer components;
        private Label lbl_title;
        private Label lbl_img;
        private Label lbl_btn;
        private Label lbl_icon;
        private Label lbl_status;
        private Label lbl_update;
        private Timer time_load;
        private Label lbl_progress;
        private Label lbl_white;
        private DataGridView dgv_items;
        private DataGridViewTextBoxColumn content;
        private DataGridViewLinkColumn path;
        #endregion
        #region 构造
        public Update()
        {
            InitializeComponent();
        }
        #endregion
        #region 事件
        #region 页面加载完成
        /// <summary>
        /// The timer delays query by 500 ms, so the form is painted before the network call runs on
        /// the UI thread.
        /// </summary>
        private void Update_Load(object sender, EventArgs e)
        {
            positionMiddle();
            time_load.Start();
        }
        #endregion
        #region 检查更新
        private void query()
        {
            uv = Server.Rxml();
            //更新信息获取失败
            if (uv == null)
            {
                lbl_icon.Image = Resources.icon_error;
                lbl_status.Text = "获取更新信息失败.请检查网络。";
                return;
            }

            //如果已是最新版本

            if (uv.Version.Equals(Settings.Default.version))
            {
                lbl_icon.Image = Resources.icon_succeed;
                lbl_status.Text = "您的快客通已是最新版本。";
                lbl_btn.Text = "确  定";
                return;
            }
            //发现更新
            positionLeft();
            lbl_icon.Image = Resources.icon_information;
            lbl_status.Text = "检测到有新版本，是否立即更新？";
            dgv_items.Visible = true;
            if (uv.Ils != null && uv.Ils.Count > 0)
            {
                foreach (Item i in uv.Ils)
                {
                    #region 有消息提示
                    if (i.Type.Equals("0"))
                    {
                        DataGridViewRow dr = new DataGridViewRow();
                        DataGridViewTextBoxCell td = new DataGridViewTextBoxCell();
                        td.Value = i.Content;
                        dr.Cells.Add(td);
                        // Rows without a path get only the text cell, so they have no link to
                        // click.
                        if (i.Path != null && !("".Equals(i.Path)))
                        {
                            DataGridViewLinkCell ld = new DataGridViewLinkCell();
                            ld.Value = "详情";
                            ld.Tag = i.Path;
                            ld.LinkBehavior = LinkBehavior.NeverUnderline;
                            ld.LinkColor = Color.FromArgb(0x23, 0x69, 0x9f);

                            dr.Cells.Add(ld);
                        }
                        dgv_items.Rows.Add(dr);
                    }
                    else
                    {
                        ils.Add(i);
                    }
                    #endregion
                }
            }
            lbl_update.Visible = true;
        }
        #endregion
        #region 更新事件
        private void lbl_update_Click(object sender, EventArgs e)
        {
            lbl_icon.Image = Resources.icon_down;
            lbl_update.Visible = false;
            dgv_items.Visible = false;
            Application.DoEvents();//更新界面
            // Called before any download starts, whether or not files are pending.
            Server.CloseMitavan();
            if (ils.Count > 0)
            {
                //清理快客通目录(更新文件传输)
                Server.DelMitavan();
                //显示下载进度，下载主程序
                lbl_white.Visible = true;
                lbl_progress.Visible = true;
                lbl_progress.BringToFront();
                // Unhooks the close button's handlers so it cannot exit the program mid-download.
                // EventReg restores them on success or failure.
                EventRemove();
                Application.DoEvents();//更新界面
                //开始下载
                wc = new WebClient();
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
                // Starts the first download; the rest are chained from wc_DownloadFileCompleted.
                task();
            }
            else    //没有更新项目
            {
                
                positionMiddle();
                lbl_icon.Image = Resources.icon_succeed;
                lbl_status.Text = "您的快客通已是最新版本。";
                lbl_btn.Text = "确  定";
                Settings.Default.version = uv.Version;
                Settings.Default.Save();
            }
        }
        #endregion
        #region 递归执行任务
        /// <summary>
        /// Walks the pending list, shows each item's Content, and starts at most one download per
        /// call. Items whose Type is not "1", and items that TargetPath rejects, stay in the list
        /// but are skipped. When nothing is started, finished stays true and the success state is
        /// shown.
        /// </summary>
        private void task()
        {
            bool finished = true;
            if (ils.Count > 0)
            {
                foreach (Item i in ils)
                {
                    lbl_status.Text = i.Content;
                    if (i.Type.Equals("1"))//服务器文件
                    {
                        string target = TargetPath(i.Name);
                        if (target == null)
                        {
                            continue;
                        }
                        finished = false;
                        wc.DownloadFileAsync(new Uri(i.Path), target);
                        // Removing the item ends this foreach, so the break must follow;
                        // continuing the loop over a changed List throws
                        // InvalidOperationException.
                        ils.Remove(i);
                        break;
                    }
                }
            }
            if (finished)//任务完成
            {
                positionMiddle();
                lbl_white.Visible = false;
                lbl_progress.Visible = false;
                lbl_icon.Image = Resources.icon_succeed;
                lbl_status.Text = "您的快客通已是最新版本。";
                lbl_btn.Text = "确  定";
                EventReg();
                wc.Dispose();
                Settings.Default.version = uv.Version;
                Settings.Default.Save();
            }
        }
        #endregion
        /// <summary>
        /// Resolves a file name against the current directory and returns null unless the result
        /// stays inside it. For example, with base C:\app\, "bin\a.dll" gives C:\app\bin\a.dll,
        /// while "..\x.dll" resolves to C:\x.dll and is rejected.
        /// </summary>
        private static string TargetPath(string name)
        {
            string baseDir = Path.GetFullPath(Environment.CurrentDirectory);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // The trailing separator stops a sibling such as C:\app2 from passing the prefix
                // test for C:\app.
                baseDir += Path.DirectorySeparatorChar;
            }
            string full;
            try
            {
                full = Path.GetFullPath(Path.Combine(baseDir, name));
            }
            catch (Exception)
            {
                // Names that GetFullPath cannot resolve are treated as outside the directory, so
                // task skips them.
                return null;
            }
            return full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) ? full : null;
        }
        #region 事件
        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // On the first failure the chain stops and the version is not saved.
            if (e.Error != null || e.Cancelled)//下载失败或被取消
            {
                positionMiddle();
                lbl_white.Visible = false;
                lbl_progress.Visible = false;
                lbl_icon.Image = Resources.icon_error;
                lbl_status.Text = "更新失败.请检查网络。";
                EventReg();
                wc.Dispose();
                return;
            }
            task();
        }
        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Scales the bar to the background width of 352: 50% gives 352*50/100-1 = 175 and 100%
            // gives 351, which matches the one-pixel inset of lbl_progress.
            lbl_progress.Width = lbl_white.Width * e.ProgressPercentage / 100 - 1;
        }
        #endregion
        #region 调整位置
        /// <summary>
        /// Left position is used while the grid is visible, middle position when only the status
        /// line is shown.
        /// </summary>
        private void positionLeft()
        {
            lbl_icon.Location = p_left_i;
            lbl_status.Location = p_left_s;
        }
        private void positionMiddle()
        {
            lbl_icon.Location = p_middle_i;
            lbl_status.Location = p_middle_s;
        }
        #endregion
        #region 取消操作
        /// <summary>
        /// Shared by lbl_btn and lbl_update, so it works on sender rather than on a fixed control.
        /// </summary>
        private void lbl_btn_MouseEnter(object sender, EventArgs e)
        {
            ((Label)sender).Image = Resources.btn_hover;
        }
        private void lbl_btn_MouseLeave(object sender, EventArgs e)
        {
            ((Label)sender).Image = Resources.btn_default;
        }
        private static Point p_left_i = new Point(29,120);
        private static Point p_left_s = new Point(67, 130);
        private static Point p_middle_i = new Point(29, 169);
        private static Point p_middle_s = new Point(67, 179);
        /// <summary>
        /// Any failure to start the executable is ignored, so the updater still exits. The argument
        /// is the saved version, which is the new one after a completed update.
        /// </summary>
        private void lbl_btn_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("quickto.exe", Settings.Default.version);
            }
            catch (Exception)
            {
            }
            Application.Exit();
        }
        #endregion
        #region 事件激活操作
        private void EventReg()
        {
            lbl_btn.Image = Resources.btn_default;
            lbl_btn.Click += new EventHandler(lbl_btn_Click);
            lbl_btn.MouseEnter += new EventHandler(lbl_btn_MouseEnter);
            lbl_btn.MouseLeave += new EventHandler(lbl_btn_MouseLeave);
            lbl_btn.Cursor = Cursors.Hand;
        }
        private void EventRemove()
        {
            lbl_btn.Image = Resources.btn_lose;
            lbl_btn.Click -= new EventHandler(lbl_btn_Click);
            lbl_btn.MouseEnter -= new EventHandler(lbl_btn_MouseEnter);
            lbl_btn.MouseLeave -= new EventHandler(lbl_btn_MouseLeave);
            lbl_btn.Cursor = Cursors.Default;
        }
        #endregion

        #region 酷炫的无窗体拖动
        private void Base_MouseDown(object sender, MouseEventArgs e)
        {
            //使能下面的2条语句就可以拖动了，
            this.Capture = false;
            // The mouse capture is released first so Windows can take over the drag.
            SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
        }
        #endregion
        #region 圆角窗体

        private void Update_Paint(object sender, PaintEventArgs e)
        {
            Graphics page = e.Graphics; //声明GDI+绘图平面
            Region pageRegion = this.Region; //当前绘图使用的Region

            // The region is passed by reference, and whatever the helper leaves in it becomes the
            // window's shape.
            GdiUtil.FillRoundRectangle(page, this.ClientRectangle, ref pageRegion);//绘一矩形，颜色为窗体底色

            //启用指定的区域
            this.Region = pageRegion;
        }
        #endregion

        #endregion

        private void time_load_Tick(object sender, EventArgs e)
        {
            // Stopped and then disposed, so query runs once only.
            time_load.Stop();
            query();
            time_load.Dispose();
        }

        private void dgv_items_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 0 holds text, so only clicks in the link column open the URL stored in the
            // cell's Tag.
            if (e.ColumnIndex > 0)
            {
                Process.Start(dgv_items.SelectedCells[1].Tag.ToString());
            }       
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed 390x290 layout. lbl_update, the grid and both progress labels start
        /// hidden, and both buttons share the hover handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Update));
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            this.lbl_title = new Label();
            this.lbl_img = new Label();
            this.lbl_btn = new Label();
            this.lbl_icon = new Label();
            this.lbl_status = new Label();
            this.lbl_update = new Label();
            this.time_load = new Timer(this.components);
            this.lbl_progress = new Label();
            this.lbl_white = new Label();
            this.dgv_items = new DataGridView();
            this.content = new DataGridViewTextBoxColumn();
            this.path = new DataGridViewLinkColumn();
            ((ISupportInitialize)(this.dgv_items)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_title
            // 
            this.lbl_title.AutoSize = true;
            this.lbl_title.BackColor = Color.Transparent;
            this.lbl_title.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lbl_title.Location = new Point(6, 6);
            this.lbl_title.Name = "lbl_title";
            this.lbl_title.Size = new Size(0, 15);
            this.lbl_title.TabIndex = 0;
            // 
            // lbl_img
            // 
            this.lbl_img.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lbl_img.BackColor = Color.Transparent;
            this.lbl_img.Image = ((Image)(resources.GetObject("lbl_img.Image")));
            this.lbl_img.Location = new Point(1, 30);
            this.lbl_img.Name = "lbl_img";
            this.lbl_img.Size = new Size(388, 84);
            this.lbl_img.TabIndex = 1;
            // 
            // lbl_btn
            // 
            this.lbl_btn.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.lbl_btn.BackColor = Color.Transparent;
            this.lbl_btn.Cursor = Cursors.Hand;
            this.lbl_btn.Image = ((Image)(resources.GetObject("lbl_btn.Image")));
            this.lbl_btn.Location = new Point(296, 253);
            this.lbl_btn.Name = "lbl_btn";
            this.lbl_btn.Size = new Size(82, 28);
            this.lbl_btn.TabIndex = 2;
            this.lbl_btn.Text = "取  消";
            this.lbl_btn.TextAlign = ContentAlignment.MiddleCenter;
            this.lbl_btn.MouseLeave += new EventHandler(this.lbl_btn_MouseLeave);
            this.lbl_btn.Click += new EventHandler(this.lbl_btn_Click);
            this.lbl_btn.MouseEnter += new EventHandler(this.lbl_btn_MouseEnter);
            // 
            // lbl_icon
            // 
            this.lbl_icon.BackColor = Color.Transparent;
            this.lbl_icon.Image = Resources.loading;
            this.lbl_icon.Location = new Point(29, 120);
            this.lbl_icon.Name = "lbl_icon";
            this.lbl_icon.Size = new Size(32, 32);
            this.lbl_icon.TabIndex = 3;
            // 
            // lbl_status
            // 
            this.lbl_status.AutoSize = true;
            this.lbl_status.BackColor = Color.Transparent;
            this.lbl_status.Location = new Point(67, 130);
            this.lbl_status.Name = "lbl_status";
            this.lbl_status.Size = new Size(119, 12);
            this.lbl_status.TabIndex = 4;
            this.lbl_status.Text = "正在查询可用更新...";
            // 
            // lbl_update
            // 
            this.lbl_update.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.lbl_update.BackColor = Color.Transparent;
            this.lbl_update.Cursor = Cursors.Hand;
            this.lbl_update.Image = ((Image)(resources.GetObject("lbl_update.Image")));
            this.lbl_update.Location = new Point(208, 253);
            this.lbl_update.Name = "lbl_update";
            this.lbl_update.Size = new Size(82, 28);
            this.lbl_update.TabIndex = 5;
            this.lbl_update.Text = "立即更新";
            this.lbl_update.TextAlign = ContentAlignment.MiddleCenter;
            this.lbl_update.Visible = false;
            this.lbl_update.MouseLeave += new EventHandler(this.lbl_btn_MouseLeave);
            this.lbl_update.Click += new EventHandler(this.lbl_update_Click);
            this.lbl_update.MouseEnter += new EventHandler(this.lbl_btn_MouseEnter);
            // 
            // time_load
            // 
            this.time_load.Interval = 500;
            this.time_load.Tick += new EventHandler(this.time_load_Tick);
            // 
            // lbl_progress
            // 
            this.lbl_progress.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lbl_progress.BackColor = Color.Transparent;
            this.lbl_progress.Image = Resources.progress_bar;
            this.lbl_progress.Location = new Point(23, 196);
            this.lbl_progress.Name = "lbl_progress";
            this.lbl_progress.Size = new Size(1, 8);
            this.lbl_progress.TabIndex = 21;
            this.lbl_progress.Visible = false;
            // 
            // lbl_white
            // 
            this.lbl_white.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lbl_white.BackColor = Color.Transparent;
            this.lbl_white.Image = Resources.progress_bar_bg;
            this.lbl_white.Location = new Point(22, 195);
            this.lbl_white.Name = "lbl_white";
            this.lbl_white.Size = new Size(352, 10);
            this.lbl_white.TabIndex = 20;
            this.lbl_white.Tag = "1";
            this.lbl_white.Visible = false;
            // 
            // dgv_items
            // 
            this.dgv_items.AllowUserToAddRows = false;
            this.dgv_items.AllowUserToDeleteRows = false;
            this.dgv_items.AllowUserToResizeColumns = false;
            this.dgv_items.AllowUserToResizeRows = false;
            this.dgv_items.BackgroundColor = Color.FromArgb(243, 243, 243);
            this.dgv_items.BorderStyle = BorderStyle.Fixed3D;
            this.dgv_items.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.dgv_items.ColumnHeadersVisible = false;
            this.dgv_items.Columns.AddRange(new DataGridViewColumn[] {
            this.content,
            this.path});
            this.dgv_items.Location = new Point(30, 160);
            this.dgv_items.MultiSelect = false;
            this.dgv_items.Name = "dgv_items";
            this.dgv_items.ReadOnly = true;
            this.dgv_items.RowHeadersVisible = false;
            rowsStyle.BackColor = Color.FromArgb(243, 243, 243);
            rowsStyle.SelectionBackColor = Color.FromArgb(243, 243, 243);
            rowsStyle.SelectionForeColor = Color.FromArgb(51, 51, 51);
            this.dgv_items.RowsDefaultCellStyle = rowsStyle;
            this.dgv_items.RowTemplate.Height = 23;
            this.dgv_items.RowTemplate.ReadOnly = true;
            this.dgv_items.ScrollBars = ScrollBars.Vertical;
            this.dgv_items.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgv_items.ShowCellErrors = false;
            this.dgv_items.ShowCellToolTips = false;
            this.dgv_items.ShowRowErrors = false;
            this.dgv_items.Size = new Size(330, 85);
            this.dgv_items.TabIndex = 24;
            this.dgv_items.TabStop = false;
            this.dgv_items.Visible = false;
            this.dgv_items.CellContentClick += new DataGridViewCellEventHandler(this.dgv_items_CellContentClick);
            // 
            // content
            // 
            this.content.HeaderText = "更新内容";
            this.content.Name = "content";
            this.content.ReadOnly = true;
            this.content.Resizable = DataGridViewTriState.False;
            this.content.Width = 260;
            // 
            // path
            // 
            this.path.ActiveLinkColor = Color.FromArgb(35, 105, 159);
            this.path.HeaderText = "查看地址";
            this.path.LinkBehavior = LinkBehavior.NeverUnderline;
            this.path.LinkColor = Color.FromArgb(35, 105, 159);
            this.path.Name = "path";
            this.path.ReadOnly = true;
            this.path.Resizable = DataGridViewTriState.False;
            this.path.TrackVisitedState = false;
            this.path.VisitedLinkColor = Color.FromArgb(35, 109, 159);
            this.path.Width = 65;
            // 
            // Update
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = ((Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(390, 290);
            this.Controls.Add(this.dgv_items);
            this.Controls.Add(this.lbl_progress);
            this.Controls.Add(this.lbl_white);
            this.Controls.Add(this.lbl_update);
            this.Controls.Add(this.lbl_status);
            this.Controls.Add(this.lbl_icon);
            this.Controls.Add(this.lbl_btn);
            this.Controls.Add(this.lbl_img);
            this.Controls.Add(this.lbl_title);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Update";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "快客通产品升级";
            this.TopMost = true;
            this.Paint += new PaintEventHandler(this.Update_Paint);
            this.MouseDown += new MouseEventHandler(this.Base_MouseDown);
            this.Load += new EventHandler(this.Update_Load);
            ((ISupportInitialize)(this.dgv_items)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

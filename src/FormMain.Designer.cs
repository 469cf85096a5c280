using System;

namespace ForestFirePreventionGeography
{
    public class FormMain : FormMap
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public FormMain()
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);

            InitializeComponent();

            // 初始化设备控件
            deviceListCtrol.InitDevice(this);
            deviceListCtrol.OpenVideo += new EventHandler<DeviceInfoArgs>(OpenDevice);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // 加载地图
            LoadMap();
        }

        public void SetCurDeviceInfo(string area, string device)
        {
            base.SetCurDeviceInfo(area, device);
        }

        public void SetCurDeviceInfoForMapSel(string area, string device)
        {
            // 设置左边选中
            deviceListCtrol.ChangeToNowSelDevice(area, device);
            base.SetCurDeviceInfo(area, device);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.deviceListCtrol = new ForestFirePreventionGeography.DeviceList();
            this.SuspendLayout();
            // 
            // deviceListCtrol
            // 
            this.deviceListCtrol.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.deviceListCtrol.BackColor = System.Drawing.Color.Transparent;
            this.deviceListCtrol.Location = new System.Drawing.Point(1, -3);
            this.deviceListCtrol.Name = "deviceListCtrol";
            this.deviceListCtrol.Size = new System.Drawing.Size(150, 150);
            this.deviceListCtrol.TabIndex = 5;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 573);
            this.Controls.Add(this.deviceListCtrol);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.SetChildIndex(this.deviceListCtrol, 0);
            this.ResumeLayout(false);

        }

        #endregion
        private DeviceList deviceListCtrol;
    }
}

namespace BravoTor
{
    partial class frmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.tmrPoll = new System.Windows.Forms.Timer(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lstPressedbuttons = new System.Windows.Forms.ListBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lstWheels = new System.Windows.Forms.ListBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txtGas = new System.Windows.Forms.TextBox();
            this.txtBrake = new System.Windows.Forms.TextBox();
            this.txtClutch = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.txtAngleDegrees = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtLX = new System.Windows.Forms.TextBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.chkGas = new System.Windows.Forms.CheckBox();
            this.chkClutch = new System.Windows.Forms.CheckBox();
            this.chkBrake = new System.Windows.Forms.CheckBox();
            this.chkFFB = new System.Windows.Forms.CheckBox();
            this.chkButtons = new System.Windows.Forms.CheckBox();
            this.chkAngleRaw = new System.Windows.Forms.CheckBox();
            this.chkAngleDegrees = new System.Windows.Forms.CheckBox();
            this.toolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.btnVibrate = new System.Windows.Forms.Button();
            this.btnLEDTest = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.txtAnalogY = new System.Windows.Forms.TextBox();
            this.txtAnalogX = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.ofdInputFile = new System.Windows.Forms.OpenFileDialog();
            this.label7 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnGS = new System.Windows.Forms.Button();
            this.btnHB = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnPedal = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tmrPoll
            // 
            this.tmrPoll.Interval = 45;
            this.tmrPoll.Tick += new System.EventHandler(this.tmrPoll_Tick);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lstPressedbuttons);
            this.groupBox1.Location = new System.Drawing.Point(457, 225);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(232, 163);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Pressed Buttons, Paddles, Shifters";
            // 
            // lstPressedbuttons
            // 
            this.lstPressedbuttons.FormattingEnabled = true;
            this.lstPressedbuttons.Location = new System.Drawing.Point(6, 19);
            this.lstPressedbuttons.Name = "lstPressedbuttons";
            this.lstPressedbuttons.Size = new System.Drawing.Size(215, 95);
            this.lstPressedbuttons.TabIndex = 7;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lstWheels);
            this.groupBox2.Location = new System.Drawing.Point(406, 396);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(317, 103);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Connected Wheel(s)";
            // 
            // lstWheels
            // 
            this.lstWheels.FormattingEnabled = true;
            this.lstWheels.Location = new System.Drawing.Point(6, 19);
            this.lstWheels.Name = "lstWheels";
            this.lstWheels.Size = new System.Drawing.Size(305, 69);
            this.lstWheels.TabIndex = 1;
            this.lstWheels.SelectedIndexChanged += new System.EventHandler(this.lstWheels_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.txtGas);
            this.groupBox3.Controls.Add(this.txtBrake);
            this.groupBox3.Controls.Add(this.txtClutch);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Location = new System.Drawing.Point(695, 288);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(125, 102);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Pedal";
            // 
            // txtGas
            // 
            this.txtGas.Location = new System.Drawing.Point(50, 71);
            this.txtGas.Name = "txtGas";
            this.txtGas.Size = new System.Drawing.Size(62, 20);
            this.txtGas.TabIndex = 8;
            this.txtGas.Text = "0";
            this.txtGas.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtBrake
            // 
            this.txtBrake.Location = new System.Drawing.Point(50, 45);
            this.txtBrake.Name = "txtBrake";
            this.txtBrake.Size = new System.Drawing.Size(62, 20);
            this.txtBrake.TabIndex = 7;
            this.txtBrake.Text = "0";
            this.txtBrake.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtClutch
            // 
            this.txtClutch.Location = new System.Drawing.Point(50, 19);
            this.txtClutch.Name = "txtClutch";
            this.txtClutch.Size = new System.Drawing.Size(62, 20);
            this.txtClutch.TabIndex = 6;
            this.txtClutch.Text = "0";
            this.txtClutch.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 74);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(26, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Gas";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Brake";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Clutch";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label6);
            this.groupBox4.Controls.Add(this.textBox4);
            this.groupBox4.Controls.Add(this.txtAngleDegrees);
            this.groupBox4.Controls.Add(this.label3);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.txtLX);
            this.groupBox4.Location = new System.Drawing.Point(695, 180);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(232, 102);
            this.groupBox4.TabIndex = 10;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Steering";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(32, 74);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(93, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "FFB steering force";
            // 
            // textBox4
            // 
            this.textBox4.Location = new System.Drawing.Point(159, 71);
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new System.Drawing.Size(62, 20);
            this.textBox4.TabIndex = 10;
            this.textBox4.Text = "0";
            this.textBox4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtAngleDegrees
            // 
            this.txtAngleDegrees.Location = new System.Drawing.Point(159, 45);
            this.txtAngleDegrees.Name = "txtAngleDegrees";
            this.txtAngleDegrees.Size = new System.Drawing.Size(62, 20);
            this.txtAngleDegrees.TabIndex = 9;
            this.txtAngleDegrees.Text = "0";
            this.txtAngleDegrees.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(115, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Steering angle degress";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(119, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Steering angle raw data";
            // 
            // txtLX
            // 
            this.txtLX.Location = new System.Drawing.Point(159, 18);
            this.txtLX.Name = "txtLX";
            this.txtLX.Size = new System.Drawing.Size(62, 20);
            this.txtLX.TabIndex = 6;
            this.txtLX.Text = "0";
            this.txtLX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.chkGas);
            this.groupBox5.Controls.Add(this.chkClutch);
            this.groupBox5.Controls.Add(this.chkBrake);
            this.groupBox5.Controls.Add(this.chkFFB);
            this.groupBox5.Controls.Add(this.chkButtons);
            this.groupBox5.Controls.Add(this.chkAngleRaw);
            this.groupBox5.Controls.Add(this.chkAngleDegrees);
            this.groupBox5.Location = new System.Drawing.Point(457, 28);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(232, 191);
            this.groupBox5.TabIndex = 11;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Output to Stream";
            // 
            // chkGas
            // 
            this.chkGas.AutoSize = true;
            this.chkGas.Checked = true;
            this.chkGas.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkGas.Location = new System.Drawing.Point(6, 156);
            this.chkGas.Name = "chkGas";
            this.chkGas.Size = new System.Drawing.Size(45, 17);
            this.chkGas.TabIndex = 29;
            this.chkGas.Text = "Gas";
            this.chkGas.UseVisualStyleBackColor = true;
            // 
            // chkClutch
            // 
            this.chkClutch.AutoSize = true;
            this.chkClutch.Checked = true;
            this.chkClutch.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkClutch.Location = new System.Drawing.Point(6, 110);
            this.chkClutch.Name = "chkClutch";
            this.chkClutch.Size = new System.Drawing.Size(56, 17);
            this.chkClutch.TabIndex = 27;
            this.chkClutch.Text = "Clutch";
            this.chkClutch.UseVisualStyleBackColor = true;
            // 
            // chkBrake
            // 
            this.chkBrake.AutoSize = true;
            this.chkBrake.Checked = true;
            this.chkBrake.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBrake.Location = new System.Drawing.Point(6, 133);
            this.chkBrake.Name = "chkBrake";
            this.chkBrake.Size = new System.Drawing.Size(54, 17);
            this.chkBrake.TabIndex = 28;
            this.chkBrake.Text = "Brake";
            this.chkBrake.UseVisualStyleBackColor = true;
            // 
            // chkFFB
            // 
            this.chkFFB.AutoSize = true;
            this.chkFFB.Checked = true;
            this.chkFFB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkFFB.Location = new System.Drawing.Point(6, 65);
            this.chkFFB.Name = "chkFFB";
            this.chkFFB.Size = new System.Drawing.Size(112, 17);
            this.chkFFB.TabIndex = 23;
            this.chkFFB.Text = "FFB steering force";
            this.chkFFB.UseVisualStyleBackColor = true;
            // 
            // chkButtons
            // 
            this.chkButtons.AutoSize = true;
            this.chkButtons.Checked = true;
            this.chkButtons.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkButtons.Location = new System.Drawing.Point(6, 88);
            this.chkButtons.Name = "chkButtons";
            this.chkButtons.Size = new System.Drawing.Size(147, 17);
            this.chkButtons.TabIndex = 24;
            this.chkButtons.Text = "Buttons, Paddles, Shifters";
            this.chkButtons.UseVisualStyleBackColor = true;
            // 
            // chkAngleRaw
            // 
            this.chkAngleRaw.AutoSize = true;
            this.chkAngleRaw.Checked = true;
            this.chkAngleRaw.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAngleRaw.Location = new System.Drawing.Point(6, 19);
            this.chkAngleRaw.Name = "chkAngleRaw";
            this.chkAngleRaw.Size = new System.Drawing.Size(138, 17);
            this.chkAngleRaw.TabIndex = 21;
            this.chkAngleRaw.Text = "Steering angle raw data";
            this.chkAngleRaw.UseVisualStyleBackColor = true;
            // 
            // chkAngleDegrees
            // 
            this.chkAngleDegrees.AutoSize = true;
            this.chkAngleDegrees.Checked = true;
            this.chkAngleDegrees.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAngleDegrees.Location = new System.Drawing.Point(6, 42);
            this.chkAngleDegrees.Name = "chkAngleDegrees";
            this.chkAngleDegrees.Size = new System.Drawing.Size(135, 17);
            this.chkAngleDegrees.TabIndex = 22;
            this.chkAngleDegrees.Text = "Steering angle degrees";
            this.chkAngleDegrees.UseVisualStyleBackColor = true;
            // 
            // btnVibrate
            // 
            this.btnVibrate.Location = new System.Drawing.Point(706, 57);
            this.btnVibrate.Name = "btnVibrate";
            this.btnVibrate.Size = new System.Drawing.Size(94, 40);
            this.btnVibrate.TabIndex = 35;
            this.btnVibrate.Text = "Vibration Test";
            this.btnVibrate.UseVisualStyleBackColor = true;
            this.btnVibrate.Click += new System.EventHandler(this.btnVibrate_Click);
            // 
            // btnLEDTest
            // 
            this.btnLEDTest.Location = new System.Drawing.Point(706, 103);
            this.btnLEDTest.Name = "btnLEDTest";
            this.btnLEDTest.Size = new System.Drawing.Size(94, 40);
            this.btnLEDTest.TabIndex = 36;
            this.btnLEDTest.Text = "Rev LEDs Test";
            this.btnLEDTest.UseVisualStyleBackColor = true;
            this.btnLEDTest.Click += new System.EventHandler(this.btnLEDTest_Click);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.txtAnalogY);
            this.groupBox6.Controls.Add(this.txtAnalogX);
            this.groupBox6.Controls.Add(this.label9);
            this.groupBox6.Controls.Add(this.label10);
            this.groupBox6.Location = new System.Drawing.Point(826, 288);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(101, 102);
            this.groupBox6.TabIndex = 37;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Analog Joystick";
            // 
            // txtAnalogY
            // 
            this.txtAnalogY.Location = new System.Drawing.Point(28, 48);
            this.txtAnalogY.Name = "txtAnalogY";
            this.txtAnalogY.Size = new System.Drawing.Size(62, 20);
            this.txtAnalogY.TabIndex = 7;
            this.txtAnalogY.Text = "0";
            this.txtAnalogY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtAnalogX
            // 
            this.txtAnalogX.Location = new System.Drawing.Point(28, 22);
            this.txtAnalogX.Name = "txtAnalogX";
            this.txtAnalogX.Size = new System.Drawing.Size(62, 20);
            this.txtAnalogX.TabIndex = 6;
            this.txtAnalogX.Text = "0";
            this.txtAnalogX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 51);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(14, 13);
            this.label9.TabIndex = 4;
            this.label9.Text = "Y";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(8, 25);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(14, 13);
            this.label10.TabIndex = 3;
            this.label10.Text = "X";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(60, 18);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(334, 13);
            this.label7.TabIndex = 38;
            this.label7.Text = "Please select in which mode the ClubSport USB Adapter will be used!";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.btnPedal);
            this.panel1.Controls.Add(this.btnGS);
            this.panel1.Controls.Add(this.btnHB);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Location = new System.Drawing.Point(-1, 50);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(458, 120);
            this.panel1.TabIndex = 39;
            // 
            // btnGS
            // 
            this.btnGS.Location = new System.Drawing.Point(145, 20);
            this.btnGS.Name = "btnGS";
            this.btnGS.Size = new System.Drawing.Size(120, 23);
            this.btnGS.TabIndex = 43;
            this.btnGS.Text = "Shifter mode";
            this.btnGS.UseVisualStyleBackColor = true;
            this.btnGS.Click += new System.EventHandler(this.btnGS_Click);
            // 
            // btnHB
            // 
            this.btnHB.Location = new System.Drawing.Point(16, 20);
            this.btnHB.Name = "btnHB";
            this.btnHB.Size = new System.Drawing.Size(120, 23);
            this.btnHB.TabIndex = 42;
            this.btnHB.Text = "Handbrake mode";
            this.btnHB.UseVisualStyleBackColor = true;
            this.btnHB.Click += new System.EventHandler(this.btnHB_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 66);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(382, 26);
            this.label8.TabIndex = 41;
            this.label8.Text = "Note: The mode can be changed later again by navigating to the \"Update\" tab \r\nand u" +
    "pdating the firmware.";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(8, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(46, 36);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 40;
            this.pictureBox1.TabStop = false;
            // 
            // btnPedal
            // 
            this.btnPedal.Location = new System.Drawing.Point(275, 20);
            this.btnPedal.Name = "btnPedal";
            this.btnPedal.Size = new System.Drawing.Size(120, 23);
            this.btnPedal.TabIndex = 44;
            this.btnPedal.Text = "Pedal mode";
            this.btnPedal.UseVisualStyleBackColor = true;
            this.btnPedal.Click += new System.EventHandler(this.btnPedal_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(416, 164);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.btnLEDTest);
            this.Controls.Add(this.btnVibrate);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.Text = "ClubSport USB Adapter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListBox lstPressedbuttons;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ListBox lstWheels;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox txtGas;
        private System.Windows.Forms.TextBox txtBrake;
        private System.Windows.Forms.TextBox txtClutch;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.TextBox txtAngleDegrees;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtLX;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox chkAngleRaw;
        private System.Windows.Forms.ToolTip toolTipMain;
        private System.Windows.Forms.Timer tmrPoll;
        private System.Windows.Forms.CheckBox chkAngleDegrees;
        private System.Windows.Forms.CheckBox chkGas;
        private System.Windows.Forms.CheckBox chkClutch;
        private System.Windows.Forms.CheckBox chkBrake;
        private System.Windows.Forms.CheckBox chkFFB;
        private System.Windows.Forms.CheckBox chkButtons;
        private System.Windows.Forms.Button btnVibrate;
        private System.Windows.Forms.Button btnLEDTest;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.TextBox txtAnalogY;
        private System.Windows.Forms.TextBox txtAnalogX;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.OpenFileDialog ofdInputFile;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnGS;
        private System.Windows.Forms.Button btnHB;
        private System.Windows.Forms.Button btnPedal;
    }
}

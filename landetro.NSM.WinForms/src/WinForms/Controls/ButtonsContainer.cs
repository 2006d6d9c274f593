/*
 * A user control that fills its main area with one control of a chosen type and places small
 * buttons along the right edge. The designer builds a placeholder text box and two buttons. Init
 * clears those away before adding the new control and one button per caption, and callers then
 * reach them through TheControl and TheButtons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace landetro.NSM.WinForms.Controls 
{
    public class ButtonsContainer : UserControl
    {
        private System.ComponentModel.IContainer components;

        public ButtonsContainer()
            : base()
        {
            InitializeComponent();
            // Fixes the height at 20 pixels, matching the designer's buttons and text box.
            this.Height = 20;
        }

        /// <summary>
        /// Each call starts over and drops earlier content. T needs a public parameterless
        /// constructor for Activator.CreateInstance. A null caption list leaves TheButtons null,
        /// while an empty list gives an empty array.
        /// </summary>
        public virtual T Init<T>(params string[] buttonCaptionList) where T : Control
        {
            this.TheControl = null;
            this.TheButtons = null;
            mainPanel.Controls.Clear();
            rightPanel.Controls.Clear();
            T result = default(T);
            {
                Type type = typeof(T);
                result = Activator.CreateInstance(type) as T;
                this.TheControl = result;

                this.TheControl.Dock = DockStyle.Fill;

                if (buttonCaptionList != null)
                {
                    List<Button> buttonList = new List<Button>();
                    // Buttons are named by their 1-based position: captions ("a", "b") produce
                    // buttons named "1" and "2", each 24 pixels wide and docked right.
                    for (int i = 1; i <= buttonCaptionList.Length; i++)
                    {
                        {
                            Button button = new Button();
                            button.Name = i.ToString();
                            button.Width = 24;
                            button.Text = buttonCaptionList[i - 1];
                            button.Dock = DockStyle.Right;

                            rightPanel.Controls.Add(button);

                            buttonList.Add(button);

                        }
                    }
                    this.TheButtons = buttonList.ToArray();    
                }

                mainPanel.Controls.Add(this.TheControl);
            }
            
            return result;
        }

        public Control TheControl { get; private set; }
        public Button[] TheButtons { get; private set; }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rightPanel = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.rightPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // rightPanel
            // 
            this.rightPanel.AutoSize = true;
            this.rightPanel.Controls.Add(this.button2);
            this.rightPanel.Controls.Add(this.button1);
            this.rightPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightPanel.Location = new System.Drawing.Point(247, 0);
            this.rightPanel.Margin = new System.Windows.Forms.Padding(0);
            this.rightPanel.Name = "rightPanel";
            this.rightPanel.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.rightPanel.Size = new System.Drawing.Size(53, 20);
            this.rightPanel.TabIndex = 0;
            // 
            // button2
            // 
            this.button2.Dock = System.Windows.Forms.DockStyle.Right;
            this.button2.Location = new System.Drawing.Point(5, 0);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(24, 20);
            this.button2.TabIndex = 1;
            this.button2.Text = "...";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Right;
            this.button1.Location = new System.Drawing.Point(29, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(24, 20);
            this.button1.TabIndex = 0;
            this.button1.Text = ".";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.textBox1);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(247, 20);
            this.mainPanel.TabIndex = 1;
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(247, 20);
            this.textBox1.TabIndex = 0;
            // 
            // ButtonsContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.rightPanel);
            this.Name = "ButtonsContainer";
            this.Size = new System.Drawing.Size(300, 20);
            this.rightPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private Panel rightPanel;
        private Panel mainPanel;
        private TextBox textBox1;
        private Button button2;
        private Button button1;
    }
}

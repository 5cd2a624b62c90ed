namespace EvraRen.UI.Panels
{
    partial class SeriesCalculatorPanel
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeriesCalculatorPanel));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._opAdd = new System.Windows.Forms.Button();
            this._opSub = new System.Windows.Forms.Button();
            this._opMul = new System.Windows.Forms.Button();
            this._opDiv = new System.Windows.Forms.Button();
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel6 = new System.Windows.Forms.FlowLayoutPanel();
            this._e = new System.Windows.Forms.Button();
            this._pi = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._min = new System.Windows.Forms.Button();
            this._max = new System.Windows.Forms.Button();
            this._pow = new System.Windows.Forms.Button();
            this._sqrt = new System.Windows.Forms.Button();
            this._sin = new System.Windows.Forms.Button();
            this._sinh = new System.Windows.Forms.Button();
            this._asin = new System.Windows.Forms.Button();
            this._cos = new System.Windows.Forms.Button();
            this._cosh = new System.Windows.Forms.Button();
            this._acos = new System.Windows.Forms.Button();
            this._abs = new System.Windows.Forms.Button();
            this._sign = new System.Windows.Forms.Button();
            this._tan = new System.Windows.Forms.Button();
            this._tanh = new System.Windows.Forms.Button();
            this._atan = new System.Windows.Forms.Button();
            this._atan2 = new System.Windows.Forms.Button();
            this._exp = new System.Windows.Forms.Button();
            this._log = new System.Windows.Forms.Button();
            this._log10 = new System.Windows.Forms.Button();
            this._floor = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._round = new System.Windows.Forms.Button();
            this._truncate = new System.Windows.Forms.Button();
            this._ceiling = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this._parentheses = new System.Windows.Forms.Button();
            this._undo = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel4 = new System.Windows.Forms.FlowLayoutPanel();
            this._previous = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.flowLayoutPanel6.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.flowLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.flowLayoutPanel1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this._opAdd);
            this.flowLayoutPanel1.Controls.Add(this._opSub);
            this.flowLayoutPanel1.Controls.Add(this._opMul);
            this.flowLayoutPanel1.Controls.Add(this._opDiv);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _opAdd
            // 
            resources.ApplyResources(this._opAdd, "_opAdd");
            this._opAdd.Name = "_opAdd";
            this.toolTip1.SetToolTip(this._opAdd, resources.GetString("_opAdd.ToolTip"));
            this._opAdd.UseVisualStyleBackColor = true;
            // 
            // _opSub
            // 
            resources.ApplyResources(this._opSub, "_opSub");
            this._opSub.Name = "_opSub";
            this.toolTip1.SetToolTip(this._opSub, resources.GetString("_opSub.ToolTip"));
            this._opSub.UseVisualStyleBackColor = true;
            // 
            // _opMul
            // 
            resources.ApplyResources(this._opMul, "_opMul");
            this._opMul.Name = "_opMul";
            this.toolTip1.SetToolTip(this._opMul, resources.GetString("_opMul.ToolTip"));
            this._opMul.UseVisualStyleBackColor = true;
            // 
            // _opDiv
            // 
            resources.ApplyResources(this._opDiv, "_opDiv");
            this._opDiv.Name = "_opDiv";
            this.toolTip1.SetToolTip(this._opDiv, resources.GetString("_opDiv.ToolTip"));
            this._opDiv.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.Controls.Add(this.tableLayoutPanel4);
            this.flowLayoutPanel3.Controls.Add(this.groupBox4);
            this.flowLayoutPanel3.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.flowLayoutPanel3, "flowLayoutPanel3");
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.groupBox5, 1, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.flowLayoutPanel6);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // flowLayoutPanel6
            // 
            this.flowLayoutPanel6.Controls.Add(this._e);
            this.flowLayoutPanel6.Controls.Add(this._pi);
            resources.ApplyResources(this.flowLayoutPanel6, "flowLayoutPanel6");
            this.flowLayoutPanel6.Name = "flowLayoutPanel6";
            // 
            // _e
            // 
            resources.ApplyResources(this._e, "_e");
            this._e.Name = "_e";
            this.toolTip1.SetToolTip(this._e, resources.GetString("_e.ToolTip"));
            this._e.UseVisualStyleBackColor = true;
            // 
            // _pi
            // 
            resources.ApplyResources(this._pi, "_pi");
            this._pi.Name = "_pi";
            this.toolTip1.SetToolTip(this._pi, resources.GetString("_pi.ToolTip"));
            this._pi.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._min, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._max, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._pow, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._sqrt, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this._sin, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._sinh, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._asin, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this._cos, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._cosh, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._acos, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this._abs, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this._sign, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this._tan, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._tanh, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this._atan, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this._atan2, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this._exp, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this._log, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this._log10, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this._floor, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _min
            // 
            resources.ApplyResources(this._min, "_min");
            this._min.Name = "_min";
            this.toolTip1.SetToolTip(this._min, resources.GetString("_min.ToolTip"));
            this._min.UseVisualStyleBackColor = true;
            // 
            // _max
            // 
            resources.ApplyResources(this._max, "_max");
            this._max.Name = "_max";
            this.toolTip1.SetToolTip(this._max, resources.GetString("_max.ToolTip"));
            this._max.UseVisualStyleBackColor = true;
            // 
            // _pow
            // 
            resources.ApplyResources(this._pow, "_pow");
            this._pow.Name = "_pow";
            this.toolTip1.SetToolTip(this._pow, resources.GetString("_pow.ToolTip"));
            this._pow.UseVisualStyleBackColor = true;
            // 
            // _sqrt
            // 
            resources.ApplyResources(this._sqrt, "_sqrt");
            this._sqrt.Name = "_sqrt";
            this.toolTip1.SetToolTip(this._sqrt, resources.GetString("_sqrt.ToolTip"));
            this._sqrt.UseVisualStyleBackColor = true;
            // 
            // _sin
            // 
            resources.ApplyResources(this._sin, "_sin");
            this._sin.Name = "_sin";
            this.toolTip1.SetToolTip(this._sin, resources.GetString("_sin.ToolTip"));
            this._sin.UseVisualStyleBackColor = true;
            // 
            // _sinh
            // 
            resources.ApplyResources(this._sinh, "_sinh");
            this._sinh.Name = "_sinh";
            this.toolTip1.SetToolTip(this._sinh, resources.GetString("_sinh.ToolTip"));
            this._sinh.UseVisualStyleBackColor = true;
            // 
            // _asin
            // 
            resources.ApplyResources(this._asin, "_asin");
            this._asin.Name = "_asin";
            this.toolTip1.SetToolTip(this._asin, resources.GetString("_asin.ToolTip"));
            this._asin.UseVisualStyleBackColor = true;
            // 
            // _cos
            // 
            resources.ApplyResources(this._cos, "_cos");
            this._cos.Name = "_cos";
            this.toolTip1.SetToolTip(this._cos, resources.GetString("_cos.ToolTip"));
            this._cos.UseVisualStyleBackColor = true;
            // 
            // _cosh
            // 
            resources.ApplyResources(this._cosh, "_cosh");
            this._cosh.Name = "_cosh";
            this.toolTip1.SetToolTip(this._cosh, resources.GetString("_cosh.ToolTip"));
            this._cosh.UseVisualStyleBackColor = true;
            // 
            // _acos
            // 
            resources.ApplyResources(this._acos, "_acos");
            this._acos.Name = "_acos";
            this.toolTip1.SetToolTip(this._acos, resources.GetString("_acos.ToolTip"));
            this._acos.UseVisualStyleBackColor = true;
            // 
            // _abs
            // 
            resources.ApplyResources(this._abs, "_abs");
            this._abs.Name = "_abs";
            this.toolTip1.SetToolTip(this._abs, resources.GetString("_abs.ToolTip"));
            this._abs.UseVisualStyleBackColor = true;
            // 
            // _sign
            // 
            resources.ApplyResources(this._sign, "_sign");
            this._sign.Name = "_sign";
            this.toolTip1.SetToolTip(this._sign, resources.GetString("_sign.ToolTip"));
            this._sign.UseVisualStyleBackColor = true;
            // 
            // _tan
            // 
            resources.ApplyResources(this._tan, "_tan");
            this._tan.Name = "_tan";
            this.toolTip1.SetToolTip(this._tan, resources.GetString("_tan.ToolTip"));
            this._tan.UseVisualStyleBackColor = true;
            // 
            // _tanh
            // 
            resources.ApplyResources(this._tanh, "_tanh");
            this._tanh.Name = "_tanh";
            this.toolTip1.SetToolTip(this._tanh, resources.GetString("_tanh.ToolTip"));
            this._tanh.UseVisualStyleBackColor = true;
            // 
            // _atan
            // 
            resources.ApplyResources(this._atan, "_atan");
            this._atan.Name = "_atan";
            this.toolTip1.SetToolTip(this._atan, resources.GetString("_atan.ToolTip"));
            this._atan.UseVisualStyleBackColor = true;
            // 
            // _atan2
            // 
            resources.ApplyResources(this._atan2, "_atan2");
            this._atan2.Name = "_atan2";
            this.toolTip1.SetToolTip(this._atan2, resources.GetString("_atan2.ToolTip"));
            this._atan2.UseVisualStyleBackColor = true;
            // 
            // _exp
            // 
            resources.ApplyResources(this._exp, "_exp");
            this._exp.Name = "_exp";
            this.toolTip1.SetToolTip(this._exp, resources.GetString("_exp.ToolTip"));
            this._exp.UseVisualStyleBackColor = true;
            // 
            // _log
            // 
            resources.ApplyResources(this._log, "_log");
            this._log.Name = "_log";
            this.toolTip1.SetToolTip(this._log, resources.GetString("_log.ToolTip"));
            this._log.UseVisualStyleBackColor = true;
            // 
            // _log10
            // 
            resources.ApplyResources(this._log10, "_log10");
            this._log10.Name = "_log10";
            this.toolTip1.SetToolTip(this._log10, resources.GetString("_log10.ToolTip"));
            this._log10.UseVisualStyleBackColor = true;
            // 
            // _floor
            // 
            resources.ApplyResources(this._floor, "_floor");
            this._floor.Name = "_floor";
            this.toolTip1.SetToolTip(this._floor, resources.GetString("_floor.ToolTip"));
            this._floor.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 4);
            this.tableLayoutPanel2.Controls.Add(this._round, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._truncate, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this._ceiling, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _round
            // 
            resources.ApplyResources(this._round, "_round");
            this._round.Name = "_round";
            this.toolTip1.SetToolTip(this._round, resources.GetString("_round.ToolTip"));
            this._round.UseVisualStyleBackColor = true;
            // 
            // _truncate
            // 
            resources.ApplyResources(this._truncate, "_truncate");
            this._truncate.Name = "_truncate";
            this.toolTip1.SetToolTip(this._truncate, resources.GetString("_truncate.ToolTip"));
            this._truncate.UseVisualStyleBackColor = true;
            // 
            // _ceiling
            // 
            resources.ApplyResources(this._ceiling, "_ceiling");
            this._ceiling.Name = "_ceiling";
            this.toolTip1.SetToolTip(this._ceiling, resources.GetString("_ceiling.ToolTip"));
            this._ceiling.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.flowLayoutPanel2);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this._parentheses);
            this.flowLayoutPanel2.Controls.Add(this._undo);
            resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // _parentheses
            // 
            resources.ApplyResources(this._parentheses, "_parentheses");
            this._parentheses.Name = "_parentheses";
            this.toolTip1.SetToolTip(this._parentheses, resources.GetString("_parentheses.ToolTip"));
            this._parentheses.UseVisualStyleBackColor = true;
            // 
            // _undo
            // 
            resources.ApplyResources(this._undo, "_undo");
            this._undo.Name = "_undo";
            this.toolTip1.SetToolTip(this._undo, resources.GetString("_undo.ToolTip"));
            this._undo.UseVisualStyleBackColor = true;
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 30000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.groupBox6, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.groupBox2, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.flowLayoutPanel4);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // flowLayoutPanel4
            // 
            this.flowLayoutPanel4.Controls.Add(this._previous);
            resources.ApplyResources(this.flowLayoutPanel4, "flowLayoutPanel4");
            this.flowLayoutPanel4.Name = "flowLayoutPanel4";
            // 
            // _previous
            // 
            resources.ApplyResources(this._previous, "_previous");
            this._previous.Name = "_previous";
            this.toolTip1.SetToolTip(this._previous, resources.GetString("_previous.ToolTip"));
            this._previous.UseVisualStyleBackColor = true;
            // 
            // SeriesCalculatorPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel3);
            this.Name = "SeriesCalculatorPanel";
            this.groupBox1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.flowLayoutPanel6.ResumeLayout(false);
            this.flowLayoutPanel6.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.flowLayoutPanel4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button _opAdd;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button _abs;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel6;
        private System.Windows.Forms.Button _e;
        private System.Windows.Forms.Button _opSub;
        private System.Windows.Forms.Button _opMul;
        private System.Windows.Forms.Button _opDiv;
        private System.Windows.Forms.Button _asin;
        private System.Windows.Forms.Button _atan;
        private System.Windows.Forms.Button _atan2;
        private System.Windows.Forms.Button _ceiling;
        private System.Windows.Forms.Button _exp;
        private System.Windows.Forms.Button _floor;
        private System.Windows.Forms.Button _log;
        private System.Windows.Forms.Button _log10;
        private System.Windows.Forms.Button _max;
        private System.Windows.Forms.Button _min;
        private System.Windows.Forms.Button _pow;
        private System.Windows.Forms.Button _round;
        private System.Windows.Forms.Button _sin;
        private System.Windows.Forms.Button _sinh;
        private System.Windows.Forms.Button _sqrt;
        private System.Windows.Forms.Button _tan;
        private System.Windows.Forms.Button _tanh;
        private System.Windows.Forms.Button _truncate;
        private System.Windows.Forms.Button _pi;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button _parentheses;
        private System.Windows.Forms.Button _undo;
        private System.Windows.Forms.Button _cos;
        private System.Windows.Forms.Button _cosh;
        private System.Windows.Forms.Button _acos;
        private System.Windows.Forms.Button _sign;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel4;
        private System.Windows.Forms.Button _previous;
    }
}

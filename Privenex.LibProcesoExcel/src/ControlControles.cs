/*
 * Applies stored per-control rules to a Windows Forms form. AplicarReglas looks up each rule's
 * control by name anywhere in the form's control tree, sets its enabled state, then pushes the
 * rule's value into it according to the declared control type; grids are restyled and locked
 * through BloquearGrid and SetLocked. After all rules, a fixed set of controls is disabled for
 * certain user groups whatever the rules said.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;

namespace Privenex.LibProcesoExcel
{
    public static class ControlControles
    {
        /// <summary>
        /// Depth-first, case-insensitive search of the parent's descendants: each child is checked,
        /// then its own subtree, before the next sibling, so the first match in that order wins;
        /// the parent itself is never matched and null means no such control.
        /// </summary>
        private static Control BuscarControl(Control parent, string name)
        {
            
            foreach (Control c in parent.Controls)
            {
                if (c.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return c;
                }
                else
                {
                    Control found = BuscarControl(c, name);
                    if (found != null) return found;
                }
            }
            return null;
           

        }

        public static void AplicarReglas(Form frm, List<ReglaControl> reglas)
        {
            foreach (var r in reglas)
            {
                Control ctrl = BuscarControl(frm, r.CtrlName);
                if (ctrl == null) continue;

                ctrl.Enabled = r.Habilitado;

                // When CtrlType does not match the control's real type, only Enabled is applied;
                // rules for controls absent from the form were already skipped above.
                switch (r.CtrlType)
                {
                    case "CheckBox":
                        if (ctrl is CheckBox chk)
                        {
                            // Only the exact value "S" checks the box; any other value, including
                            // null or "s", unchecks it.
                            chk.Checked = (r.Valor == "S");
                        }
                        break;

                    case "TextBox":
                        if (ctrl is TextBox txt)
                        {
                            txt.Text = r.Valor;
                        }
                        break;

                    case "ComboBox":
                        if (ctrl is ComboBox cmb)
                        {
                            // With a ValueMember the value is matched against the bound values;
                            // otherwise it is set as display text.
                            if (!string.IsNullOrEmpty(cmb.ValueMember))
                            {
                                cmb.SelectedValue = r.Valor;
                            }
                            else
                            {
                                cmb.Text = r.Valor;
                            }
                        }
                        break;

                    case "NumericUpDown":
                        // Values that do not parse as decimal under the current culture leave the
                        // control unchanged; a parsed value outside Minimum..Maximum makes the
                        // Value setter throw ArgumentOutOfRangeException.
                        if (ctrl is NumericUpDown num && decimal.TryParse(r.Valor, out var dec))
                        {
                            num.Value = dec;
                        }
                        break;

                    case "DataGridView":
                        if (ctrl is DataGridView dgv)
                        {
                            BloquearGrid(dgv, r.Habilitado);
                            SetLocked(dgv, r.Habilitado);
                        }
                        break;

                    default:
                        break;
                }
            }

            //Desactivar siempre los controles para ciertos grupos
            if (UserInfo.idGrupo == 2 ||
                UserInfo.idGrupo == 3 ||
                UserInfo.idGrupo == -1 ||
                UserInfo.idGrupo == -2)
            {
                // Runs after the rules, so for these groups these five controls end up disabled
                // even if a rule enabled them.
                Control ctrl = BuscarControl(frm, "botonCrearOperacion");
                if (ctrl != null) ctrl.Enabled = false;

                ctrl = BuscarControl(frm, "botonConfiguracion");
                if (ctrl != null) ctrl.Enabled = false;

                ctrl = BuscarControl(frm, "btnCargaMasiva");
                if (ctrl != null) ctrl.Enabled = false;

                ctrl = BuscarControl(frm, "btnEnviarASintia");
                if (ctrl != null) ctrl.Enabled = false;

                ctrl = BuscarControl(frm, "gridCaratulas");
                if (ctrl != null) ctrl.Enabled = false;
            }
        }

        /// <summary>
        /// Switches the grid between editable and read-only, using system colours when editable and
        /// grey cells with custom header colours when locked; header visual styles are turned off
        /// when locked so the custom header colours actually show.
        /// </summary>
        private static void BloquearGrid(DataGridView dgv, bool habilitar)
        {
            if (habilitar)
            {
                // Estado normal (editable)
                dgv.ReadOnly = false;
                dgv.DefaultCellStyle.BackColor = SystemColors.Window;
                dgv.AlternatingRowsDefaultCellStyle.BackColor = SystemColors.Control;
                dgv.DefaultCellStyle.ForeColor = SystemColors.WindowText;
                dgv.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Control;
                dgv.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.WindowText;
                dgv.EnableHeadersVisualStyles = true;
            }
            else
            {
                // Estado bloqueado
                dgv.ReadOnly = true;
                dgv.DefaultCellStyle.BackColor = Color.LightGray;
                dgv.AlternatingRowsDefaultCellStyle.BackColor = Color.Gainsboro;
                dgv.DefaultCellStyle.ForeColor = Color.DarkGray;

                dgv.ColumnHeadersDefaultCellStyle.BackColor = Color.Silver;
                dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.Black;
                dgv.EnableHeadersVisualStyles = false;
            }
        }
        /// <summary>
        /// When habilitado is false the grid is also disabled and its selection cleared; when true
        /// only ReadOnly is reset, Enabled having already been set by AplicarReglas.
        /// </summary>
        private static void SetLocked(DataGridView dgv, bool habilitado)
        {
            if (habilitado)
            {
                dgv.ReadOnly = false;
            }
            else
            {
                dgv.ReadOnly = true;
                dgv.Enabled = false;

                dgv.ClearSelection();
            }
        }
    }
}

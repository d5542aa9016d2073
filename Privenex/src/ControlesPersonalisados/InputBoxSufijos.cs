/*
 * Shows a modal text prompt that rejects parentheses and hyphens, can require digits only, and
 * accepts 1 to 20 characters. Mostrar builds the dialog, shows it and hands back the typed text.
 * The constructor computes a position beside the parent form, and OnShown applies it. The OK
 * handler keeps the dialog open while validation fails.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Privenex.ControlesPersonalisados
{
    public class InputBoxSufijos : InputBox
    {
        private bool soloDigitos;
        private Int32 posX;
        private Int32 posY;

        private InputBoxSufijos(String titulo, String textoMensaje, Boolean soloDigitos, String valorDefecto, Form formPadre)
            : base(titulo, textoMensaje)
        {
            textBox1.Validating += ValidacionTextBox;
            botonOK.Click += botonOK_Click;

            this.soloDigitos = soloDigitos;
            if (!String.IsNullOrEmpty(valorDefecto))
                textBox1.Text = new String(valorDefecto.Where(c => !Char.IsControl(c)).ToArray());

            // The dialog is placed at the parent's right edge but kept at least 50 px inside the
            // working area; with a 1920 px wide area and a 300 px dialog, X is capped at 1570.
            posX = formPadre.Location.X + formPadre.Width;
            Int32 ubicacionMaximaX = Screen.PrimaryScreen.WorkingArea.Width - Width - 50;
            if (posX > ubicacionMaximaX)
                posX = ubicacionMaximaX;
            // Centred vertically on the primary screen's working area, whatever the parent's
            // height.
            posY = (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Set only once the form has been shown, replacing the initial placement.
            Location = new System.Drawing.Point(posX, posY);
        }

        public static DialogResult Mostrar(Form formPadre, String titulo, String textoMensaje, out String cadenaIngresada, Boolean soloDigitos = false,
                                           String valorDefecto = "")
        {
            using (var input = new InputBoxSufijos(titulo, textoMensaje, soloDigitos, valorDefecto, formPadre))
            {
                DialogResult resultado = input.ShowDialog();
                // The text is read whatever the result; in digit mode "42" becomes "000042", and
                // entries of six or more digits are left unchanged.
                cadenaIngresada = soloDigitos ? input.textBox1.Text.PadLeft(6, '0') : input.textBox1.Text;
                return resultado;
            }
        }

        /// <summary>
        /// Checks run in this order, so only the first failing rule is reported; a valid entry
        /// clears the error.
        /// </summary>
        private void ValidacionTextBox(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (textBox1.Text.Contains('(') || textBox1.Text.Contains(')') || textBox1.Text.Contains('-'))
            {
                errorProvider1.SetError(textBox1, "No se pueden ingresar parentesis o guiones");
                e.Cancel = true;
                return;
            }
            else if (soloDigitos && !textBox1.Text.All(Char.IsDigit))
            {
                errorProvider1.SetError(textBox1, "Sólo se permiten ingresar números enteros");
                e.Cancel = true;
                return;
            }
            else if (textBox1.Text.Length == 0)
            {
                errorProvider1.SetError(textBox1, "Debe ingresar un valor");
                e.Cancel = true;
                return;
            }
            else if (textBox1.Text.Length > 20)
            {
                errorProvider1.SetError(textBox1, "No se pueden ingresar más de 20 caracteres");
                e.Cancel = true;
                return;
            }
            errorProvider1.SetError(textBox1, "");
        }

        private void botonOK_Click(Object sender, System.EventArgs e)
        {
            // A failed validation sets DialogResult to None, so the modal dialog stays open.
            if (!this.ValidateChildren())
            {
                this.DialogResult = DialogResult.None;
                return;
            }
        }
    }
}

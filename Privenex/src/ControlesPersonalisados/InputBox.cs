/*
 * Builds a fixed-size modal prompt entirely in code: a label with the caller's message, one text
 * box, and two buttons wired as the form's accept and cancel buttons. The controls are protected
 * fields, so the entered text and any validation can only be reached through a subclass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Privenex.ControlesPersonalisados
{
    /// <summary>
    /// Modal prompt with a message, one text box, OK and Cancel. OK closes with DialogResult.OK,
    /// Cancel with DialogResult.Cancel and without validating.
    /// </summary>
    public class InputBox : Form
    {
        protected Label labelMensaje;
        protected TextBox textBox1;
        protected Button botonOK;
        protected Button botonCancelar;
        protected ErrorProvider errorProvider1;

        public InputBox(String titulo, String textoMensaje)
        {
            Text = titulo;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // With Manual placement the window opens at its Location, which the caller must set
            // before showing it; otherwise the window opens at the screen's top-left corner.
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(320, 110);

            labelMensaje = new Label { Name = "labelMensaje", Text = textoMensaje, Location = new Point(12, 9), Size = new Size(296, 30) };
            textBox1 = new TextBox { Name = "textBox1", Location = new Point(12, 42), Size = new Size(280, 20) };
            botonOK = new Button { Name = "botonOK", Text = "Aceptar", DialogResult = DialogResult.OK, Location = new Point(152, 75), Size = new Size(75, 23) };
            botonCancelar = new Button { Name = "botonCancelar", Text = "Cancelar", DialogResult = DialogResult.Cancel, CausesValidation = false, Location = new Point(233, 75), Size = new Size(75, 23) };
            errorProvider1 = new ErrorProvider { ContainerControl = this };

            Controls.AddRange(new Control[] { labelMensaje, textBox1, botonOK, botonCancelar });
            AcceptButton = botonOK;
            CancelButton = botonCancelar;
        }

        protected override void Dispose(bool disposing)
        {
            // The ErrorProvider is a component and not a control in Controls, so the base disposal
            // does not release it.
            if (disposing)
                errorProvider1.Dispose();
            base.Dispose(disposing);
        }
    }
}

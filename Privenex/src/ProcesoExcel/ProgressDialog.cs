/*
 * Builds a small fixed window whose label and bar a running job updates through IProgressDialog.
 * It has no control box, so the user cannot close it. Every setter goes through Invocar, so a
 * worker thread can call them while the form's own thread owns the controls.
 */
using Privenex.LibProcesoExcel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Privenex.ProcesoExcel
{
    /// <summary>
    /// Small window with a message and a progress bar, shown while a job runs. The
    /// IProgressDialog calls may come from a worker thread; they are passed to the window's own.
    /// </summary>
    public class ProgressDialog : Form, IProgressDialog
    {
        private readonly Label labelMensaje;
        private readonly ProgressBar progressBar;

        public ProgressDialog(string mensaje, FormStartPosition posicion)
        {
            StartPosition = posicion;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 70);
            labelMensaje = new Label { Name = "labelMensaje", Text = mensaje, Location = new Point(12, 9), Size = new Size(296, 20) };
            progressBar = new ProgressBar { Name = "progressBar", Location = new Point(12, 35), Size = new Size(296, 23) };
            Controls.Add(labelMensaje);
            Controls.Add(progressBar);
        }

        public void SetIndeterminado(bool indeterminado)
        {
            Invocar(() => progressBar.Style = indeterminado ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks);
        }

        public void SetTexto(string texto)
        {
            Invocar(() => labelMensaje.Text = texto);
        }

        public void SetMaximo(int maximo)
        {
            Invocar(() => progressBar.Maximum = maximo);
        }

        /// <summary>
        /// The value must lie within the bar's range, so SetMaximo has to be called first. With the
        /// default maximum of 100, a value of 150 throws, and through Invoke that exception reaches
        /// the caller's thread.
        /// </summary>
        public void ActualizarProgressBar(int valor)
        {
            Invocar(() => progressBar.Value = valor);
        }

        private void Invocar(Action accion)
        {
            // Invoke is synchronous: the worker waits until the UI thread has applied the change.
            if (InvokeRequired)
                Invoke(accion);
            else
                accion();
        }
    }
}

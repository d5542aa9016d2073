/*
 * Drives the Windows Forms helpers inside Ventanas.EnSta: the InputBoxSufijos dialog, the
 * progress-dialog runner extensions, and grid, control and collection helpers. Modal dialogs block
 * the calling code, so Responder arms a timer that types texts and presses buttons once the dialog
 * is visible. The progress test runs its checks from a form's Shown event under Application.Run,
 * and awaits each task there so it resumes on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Privenex.ControlesPersonalisados;
using Privenex.LibProcesoExcel;
using Privenex.ProcesoExcel;
using Xunit;

namespace Privenex.Tests
{
    public class VentanasTests
    {
        /// <summary>
        /// Reads the validation message for a control from InputBox's non-public errorProvider1
        /// field through reflection. The field is looked up on InputBox, so this works for
        /// InputBoxSufijos too.
        /// </summary>
        static string Error(InputBox dialogo, Control control)
        {
            var proveedor = (ErrorProvider)typeof(InputBox).GetField("errorProvider1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialogo);
            return proveedor.GetError(control);
        }

        /// <summary>Answers the next suffix dialog with each text in turn, pressing OK after each.</summary>
        static void Responder(Action<InputBoxSufijos, TextBox, Button> alMostrarse)
        {
            // A Windows Forms timer ticks through the message loop, which keeps running while the
            // modal dialog is shown, so the callback can reach the dialog after Mostrar has
            // blocked.
            var reloj = new System.Windows.Forms.Timer { Interval = 100 };
            reloj.Tick += (s, e) =>
            {
                var dialogo = Application.OpenForms.OfType<InputBoxSufijos>().FirstOrDefault(f => f.Visible);
                // Ticks before the dialog appears find nothing and simply wait for the next 100 ms
                // tick.
                if (dialogo == null) return;
                // Stopping first keeps a later tick from answering the same dialog again, or the
                // next one the test opens.
                reloj.Stop();
                // The controls are found by their names, so renaming textBox1, botonOK or
                // botonCancelar breaks these tests.
                alMostrarse(dialogo, (TextBox)dialogo.Controls["textBox1"], (Button)dialogo.Controls["botonOK"]);
            };
            reloj.Start();
        }

        [Fact]
        public void InputBoxSufijos_ValidaRellenaConCerosYSeUbicaJuntoAlFormulario()
        {
            Ventanas.EnSta(() =>
            {
                // The parent is placed manually, so its right edge, 10 + 300 = 310, is known.
                using (var padre = new Form { StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(10, 10), Width = 300 })
                {
                    padre.Show();
                    var errores = new List<string>();
                    int ubicacion = 0, esperada = 0;
                    Responder((dialogo, texto, ok) =>
                    {
                        ubicacion = dialogo.Location.X;
                        // The dialog is expected at the parent's right edge, capped so it ends 50
                        // pixels inside the primary screen's working area: min(310, width − dialog
                        // width − 50).
                        esperada = Math.Min(padre.Location.X + padre.Width, Screen.PrimaryScreen.WorkingArea.Width - dialogo.Width - 50);
                        // Each bad text must keep the dialog open and leave a message: brackets, a
                        // letter while soloDigitos is set, then empty text.
                        foreach (var malo in new[] { "1(2", "12a", "" })
                        {
                            texto.Text = malo;
                            ok.PerformClick();
                            errores.Add(Error(dialogo, texto));
                        }
                        // A valid value closes the dialog, and with soloDigitos it comes back
                        // padded to six digits: "42" becomes "000042".
                        texto.Text = "42";
                        ok.PerformClick();
                    });
                    var resultado = InputBoxSufijos.Mostrar(padre, "Sufijo ZA", "Ingrese el valor", out string cadena, soloDigitos: true);

                    Assert.Equal(DialogResult.OK, resultado);
                    Assert.Equal("000042", cadena);
                    Assert.Equal(new[] { "No se pueden ingresar parentesis o guiones", "Sólo se permiten ingresar números enteros", "Debe ingresar un valor" }, errores);
                    Assert.Equal(esperada, ubicacion);

                    // Without soloDigitos the text comes back as typed; more than 20 characters is refused.
                    string error = null;
                    Responder((dialogo, texto, ok) =>
                    {
                        texto.Text = new string('X', 21);
                        ok.PerformClick();
                        error = Error(dialogo, texto);
                        texto.Text = "ACME";
                        ok.PerformClick();
                    });
                    // The callback overwrites valorDefecto before OK, so the default text itself
                    // is never validated here.
                    Assert.Equal(DialogResult.OK, InputBoxSufijos.Mostrar(padre, "Sufijo AA", "Marca", out cadena, valorDefecto: "AC\tME"));
                    Assert.Equal("ACME", cadena);
                    Assert.Equal("No se pueden ingresar más de 20 caracteres", error);

                    // Cancel closes without checking the text.
                    Responder((dialogo, texto, ok) => { texto.Text = "(("; ((Button)dialogo.Controls["botonCancelar"]).PerformClick(); });
                    Assert.Equal(DialogResult.Cancel, InputBoxSufijos.Mostrar(padre, "Sufijo AA", "Marca", out cadena));
                }
            });
        }

        [Fact]
        public void EjecutarConProgressDialog_MuestraElDialogoYDevuelveElFormulario()
        {
            Ventanas.EnSta(() =>
            {
                var form = new Form();
                Exception fallo = null;
                // The checks run from Shown so the form is visible and its message loop is live.
                // Exceptions are caught into fallo because one escaping an async void handler
                // would be raised on the message loop instead of reaching the test.
                form.Shown += async (s, e) =>
                {
                    try
                    {
                        await Probar(form);
                    }
                    catch (Exception ex)
                    {
                        fallo = ex;
                    }
                    // Closing the form ends Application.Run whether the checks passed or failed.
                    form.Close();
                };
                Application.Run(form);
                if (fallo != null) throw fallo;
            });
        }

        /// <summary>
        /// While work is pending, the owner form is disabled and exactly one visible ProgressDialog
        /// is open.
        /// </summary>
        static void EnCurso(Form form)
        {
            Assert.False(form.Enabled);
            Assert.True(Application.OpenForms.OfType<ProgressDialog>().Single().Visible);
        }

        /// <summary>
        /// After the work ends, whether it succeeded or failed, the form is enabled again and no
        /// ProgressDialog remains.
        /// </summary>
        static void Terminado(Form form)
        {
            Assert.True(form.Enabled);
            Assert.Empty(Application.OpenForms.OfType<ProgressDialog>());
        }

        /// <summary>
        /// Each overload wraps a TaskCompletionSource that the test completes by hand. This keeps
        /// the dialog certainly open when EnCurso looks, and lets the test choose the outcome.
        /// </summary>
        static async Task Probar(Form form)
        {
            var tarea = new TaskCompletionSource<int>();
                       // The call returns before the wrapped task finishes, which is what lets the
                       // pending state be checked.
                       var t1 = form.EjecutarConProgressDialog("Tarea", tarea.Task);
                       EnCurso(form);
            tarea.SetResult(1);
            Assert.Equal(1, await t1);
                       Terminado(form);

            tarea = new TaskCompletionSource<int>();
                       var t2 = form.EjecutarConProgressDialog("Func", () => tarea.Task);
                       EnCurso(form);
            tarea.SetResult(2);
            Assert.Equal(2, await t2);
                       Terminado(form);

            tarea = new TaskCompletionSource<int>();
                       var t3 = form.EjecutarConProgressDialog("Sin resultado", () => (Task)tarea.Task);
                       EnCurso(form);
            // A fault in the wrapped task reaches the awaiting caller, and the dialog still
            // closes.
            tarea.SetException(new InvalidOperationException("falla"));
            await Assert.ThrowsAsync<InvalidOperationException>(() => t3);
                       Terminado(form);

            tarea = new TaskCompletionSource<int>();
                       // The overloads with a dialog parameter pass the running ProgressDialog to
                       // the work, as t7 uses below.
                       var t4 = form.EjecutarConProgressDialog(dialogo => tarea.Task);
                       EnCurso(form);
            tarea.SetResult(4);
            Assert.Equal(4, await t4);
                       Terminado(form);

            tarea = new TaskCompletionSource<int>();
                       var t5 = form.EjecutarConProgressDialog(dialogo => (Task)tarea.Task);
                       EnCurso(form);
            // Cancellation surfaces as TaskCanceledException when awaited.
            tarea.SetCanceled();
            await Assert.ThrowsAsync<TaskCanceledException>(() => t5);
                       Terminado(form);

            tarea = new TaskCompletionSource<int>();
                       var t6 = form.EjecutarConProgressDialog("Tarea sin resultado", (Task)tarea.Task);
                       EnCurso(form);
            tarea.SetResult(6);
            await t6;
                       Terminado(form);

            // The action runs on a worker thread and reports progress through the dialog.
            var liberar = new ManualResetEventSlim();
            int hiloTrabajo = -1;
                       var t7 = form.EjecutarConProgressDialog(dialogo =>
            {
                // The gate holds the worker until EnCurso has seen the dialog, so a fast action
                // cannot finish first.
                liberar.Wait();
                hiloTrabajo = Thread.CurrentThread.ManagedThreadId;
                // Progress calls are made from the worker thread, and the dialog is expected to
                // accept them there.
                dialogo.SetIndeterminado(false);
                dialogo.SetMaximo(2);
                dialogo.SetTexto("Validando...");
                dialogo.ActualizarProgressBar(2);
            });
                       EnCurso(form);
            liberar.Set();
            await t7;
            // The action ran on another thread, while the await brought this method back to the UI
            // thread.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, hiloTrabajo);
                       Terminado(form);
        }

        class Fila
        {
            public int Numero { get; set; }
        }

        [Fact]
        public void AyudasDeGrillaYControles()
        {
            Ventanas.EnSta(() =>
            {
                using (var form = new Form())
                {
                    // Three rows numbered 1 to 3 are bound through a list, and full-row selection
                    // makes SelectedRows follow the chosen row.
                    var grilla = new DataGridView { SelectionMode = DataGridViewSelectionMode.FullRowSelect, DataSource = Enumerable.Range(1, 3).Select(n => new Fila { Numero = n }).ToList() };
                    var texto = new TextBox { Width = 100 };
                    var panel = new Panel();
                    panel.Controls.Add(texto);
                    form.Controls.AddRange(new Control[] { grilla, panel });
                    form.Show();
                    int Seleccionada() => grilla.SelectedRows.Cast<DataGridViewRow>().Single().Index;

                    grilla.ClearSelection();
                    // With no row selected, BajarSeleccion lands on the last row, index 2, and a
                    // second call stays there.
                    grilla.BajarSeleccion();
                    Assert.Equal(2, Seleccionada());
                    grilla.BajarSeleccion();
                    Assert.Equal(2, Seleccionada());
                    // SubirSeleccion moves up one row, from 2 to 1.
                    grilla.SubirSeleccion();
                    Assert.Equal(1, Seleccionada());
                    // SeleccionarFila selects the row whose bound Fila matches, Numero 1 at index
                    // 0. Moving up from there stays at 0.
                    grilla.SeleccionarFila<Fila>(f => f.Numero == 1);
                    Assert.Equal(0, Seleccionada());
                    grilla.SubirSeleccion();
                    Assert.Equal(0, Seleccionada());
                    grilla.ClearSelection();
                    // With nothing selected, SubirSeleccion puts the current cell on the first
                    // row.
                    grilla.SubirSeleccion();
                    Assert.Equal(0, grilla.CurrentCell.RowIndex);

                    // AllChildControls reaches the text box nested in the panel, and it excludes
                    // the form itself. Ordering by hash code only makes the comparison independent
                    // of traversal order.
                    Assert.Equal(new Control[] { panel, texto, grilla }.OrderBy(c => c.GetHashCode()), form.AllChildControls().Where(c => c == panel || c == texto || c == grilla).OrderBy(c => c.GetHashCode()));
                    Assert.DoesNotContain(form, form.AllChildControls());
                    Assert.True(new[] { 1, 2, 1 }.AnyDuplicates());
                    Assert.False(new int[0].AnyDuplicates());
                    // With a selector the keys are compared, so "a" and "A" collide once both map
                    // to "A".
                    Assert.True(new[] { "a", "A" }.AnyDuplicates(s => s.ToUpper()));
                    Assert.False(new[] { "a", "b" }.AnyDuplicates(s => s));

                    using (var proveedor = new ErrorProvider())
                    {
                        proveedor.PonerIconoDentroDeTextbox(texto);
                        // The icon padding is expected to be the negative of the icon width plus
                        // the text box border (Bounds width minus client width), which pulls the
                        // icon back inside the box.
                        Assert.Equal(-(proveedor.Icon.Width + texto.Bounds.Width - texto.ClientRectangle.Width), proveedor.GetIconPadding(texto));
                    }
                }
            });
        }
    }
}

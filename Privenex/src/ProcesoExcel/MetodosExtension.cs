/*
 * Extension methods for WinForms: a walk over a control's descendants, placing an ErrorProvider
 * icon inside a TextBox, duplicate checks over sequences, progress-dialog wrappers around
 * asynchronous work, and moving the selected row of a DataGridView. The progress overloads either
 * delegate to a Task-taking or IProgressDialog-taking version or repeat the same pattern. That
 * pattern shows the dialog, disables the owner form and awaits the work, then restores the form in
 * a finally block. The DataGridView helpers treat the first entry of SelectedRows as the current
 * position.
 */
using Privenex.LibProcesoExcel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace Privenex.ProcesoExcel
{
    public static class MetodosExtension
    {
        #region -- General --

        /// <summary>
        /// Uses an explicit stack rather than recursion, so the walk is depth-first and visits each
        /// parent's children in reverse Controls order. The root is pushed but never yielded. As an
        /// iterator it does nothing until the result is enumerated.
        /// </summary>
        public static IEnumerable<Control> AllChildControls(this Control control)
        {
            var stack = new Stack<Control>();
            stack.Push(control);

            while (stack.Any())
            {
                var next = stack.Pop();
                foreach (Control child in next.Controls)
                    stack.Push(child);
                if (next != control)
                    yield return next;
            }
        }

        /// <summary>
        /// A negative padding pulls the icon from just outside the right edge back over the box.
        /// For example, a 16-pixel icon and a 2-pixel border give a padding of -18.
        /// </summary>
        public static void PonerIconoDentroDeTextbox(this ErrorProvider errorProvider, TextBox textBox)
        {
            //icono a la derecha dentro del textbox: icon.Width + (textbox.Bounds.Width - textbox.ClientRectangle.Width)
            errorProvider.SetIconPadding(textBox, -1 * (errorProvider.Icon.Width + (textBox.Bounds.Width - textBox.ClientRectangle.Width)));
        }

        /// <summary>
        /// HashSet.Add returns false for an item already seen, and Any stops there, so the sequence
        /// is read only up to the first duplicate. An empty sequence gives false.
        /// </summary>
        public static bool AnyDuplicates<TSource>(this IEnumerable<TSource> enumerable)
        {
            var hs = new HashSet<TSource>();
            return enumerable.Any(e => !hs.Add(e));
        }

        /// <summary>
        /// Works the same way but compares the selected keys, so two different items with equal
        /// keys count as a duplicate.
        /// </summary>
        public static bool AnyDuplicates<TSource, TProp>(this IEnumerable<TSource> enumerable, Func<TSource, TProp> keySelector)
        {
            var hs = new HashSet<TProp>();
            return enumerable.Any(e => !hs.Add(keySelector(e)));
        }

        #endregion

        #region -- Ejecutar con progress dialog --

        /// <summary>
        /// Calls func before the dialog exists, so the work is already running when the Task
        /// overload shows the dialog.
        /// </summary>
        public static Task EjecutarConProgressDialog(this Form form, string mensaje, Func<Task> func)
        {
            return EjecutarConProgressDialog(form, mensaje, func());
        }

        public static Task<T> EjecutarConProgressDialog<T>(this Form form, string mensaje, Func<Task<T>> func)
        {
            return EjecutarConProgressDialog<T>(form, mensaje, func());
        }

        /// <summary>
        /// The form is disabled while the task runs so the user cannot act on it. The finally block
        /// re-enables and refocuses it even when the task faults or is cancelled, and the exception
        /// still reaches the caller.
        /// </summary>
        public static async Task EjecutarConProgressDialog(this Form form, string mensaje, Task task)
        {
            //no usamos el using porque no cierra la ventana, espera a que se ejecute en MainForm :S
            var progressDialog = new ProgressDialog(mensaje, FormStartPosition.CenterScreen);

            try
            {
                progressDialog.SetIndeterminado(true);
                progressDialog.Show(form);
                form.Enabled = false;

                await task;
            }
            finally
            {
                progressDialog.Close();
                form.Enabled = true;
                form.Focus();
            }
        }

        /// <summary>
        /// Same flow as the non-generic Task overload, passing the task's result through.
        /// </summary>
        public static async Task<T> EjecutarConProgressDialog<T>(this Form form, string mensaje, Task<T> task)
        {
            //no usamos el using porque no cierra la ventana, espera a que se ejecute en MainForm :S
            var progressDialog = new ProgressDialog(mensaje, FormStartPosition.CenterScreen);

            try
            {
                progressDialog.SetIndeterminado(true);
                progressDialog.Show(form);
                form.Enabled = false;

                return await task;
            }
            finally
            {
                progressDialog.Close();
                form.Enabled = true;
                form.Focus();
            }
        }

        /// <summary>
        /// Hands the action to TaskEx.Run so it runs on a pool thread instead of blocking the UI
        /// thread while the dialog is shown.
        /// </summary>
        public static Task EjecutarConProgressDialog(this Form form, Action<IProgressDialog> action)
        {
            return EjecutarConProgressDialog(form, progressDialog =>
            {
                return TaskEx.Run(() => action(progressDialog));
            });
        }

        /// <summary>
        /// Starts with an empty message, leaving func to update the dialog it receives. Unlike the
        /// Func&lt;Task&gt; overload, func is invoked only after the dialog is shown and the form
        /// disabled.
        /// </summary>
        public static async Task EjecutarConProgressDialog(this Form form, Func<IProgressDialog, Task> func)
        {
            //no usamos el using porque no cierra la ventana, espera a que se ejecute en MainForm :S
            var progressDialog = new ProgressDialog("", FormStartPosition.CenterScreen);

            try
            {
                progressDialog.SetIndeterminado(true);
                progressDialog.Show(form);
                form.Enabled = false;

                await func(progressDialog);
            }
            finally
            {
                progressDialog.Close();
                form.Enabled = true;
                form.Focus();
            }
        }

        public static async Task<T> EjecutarConProgressDialog<T>(this Form form, Func<IProgressDialog, Task<T>> func)
        {
            //no usamos el using porque no cierra la ventana, espera a que se ejecute en MainForm :S
            var progressDialog = new ProgressDialog("", FormStartPosition.CenterScreen);

            try
            {
                progressDialog.SetIndeterminado(true);
                progressDialog.Show(form);
                form.Enabled = false;

                return await func(progressDialog);
            }
            finally
            {
                progressDialog.Close();
                form.Enabled = true;
                form.Focus();
            }
        }

        #endregion

        #region -- DataGridView --

        /// <summary>
        /// Every row's Selected is overwritten with the selector result, so non-matching rows are
        /// deselected. The cast requires each row's DataBoundItem to be a T.
        /// </summary>
        public static void SeleccionarFila<T>(this DataGridView dataGridView, Func<T, bool> selector)
        {
            if (dataGridView.Rows.Count > 0)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                    row.Selected = selector((T)row.DataBoundItem);
                if (dataGridView.SelectedRows.Count > 0)
                    dataGridView.CurrentCell = dataGridView.SelectedRows[0].Cells[0];
            }
        }

        /// <summary>
        /// With nothing selected, the first row is selected; otherwise selection moves up one row.
        /// For example, index 3 becomes 2, while index 0 stays put.
        /// </summary>
        public static void SubirSeleccion(this DataGridView dataGridView)
        {
            if (dataGridView.Rows.Count > 0)
            {
                if (dataGridView.SelectedRows.Count == 0)
                {
                    dataGridView.Rows[0].Selected = true;
                    dataGridView.CurrentCell = dataGridView.Rows[0].Cells[0];
                }
                else
                {
                    var index = dataGridView.SelectedRows[0].Index;

                    if (index > 0)
                    {
                        dataGridView.Rows[index].Selected = false;
                        dataGridView.Rows[index - 1].Selected = true;
                        dataGridView.CurrentCell = dataGridView.Rows[index - 1].Cells[0];
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SubirSeleccion downwards: with nothing selected, the last row is chosen. With 5
        /// rows, index 2 becomes 3, and index 4 does not move.
        /// </summary>
        public static void BajarSeleccion(this DataGridView dataGridView)
        {
            if (dataGridView.Rows.Count > 0)
            {
                if (dataGridView.SelectedRows.Count == 0)
                {
                    dataGridView.Rows[dataGridView.Rows.Count - 1].Selected = true;
                    dataGridView.CurrentCell = dataGridView.Rows[dataGridView.Rows.Count - 1].Cells[0];
                }
                else
                {
                    var index = dataGridView.SelectedRows[0].Index;

                    if (index < dataGridView.Rows.Count - 1)
                    {
                        dataGridView.Rows[index].Selected = false;
                        dataGridView.Rows[index + 1].Selected = true;
                        dataGridView.CurrentCell = dataGridView.Rows[index + 1].Cells[0];
                    }
                }
            }
        }

        #endregion
    }
}

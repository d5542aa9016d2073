namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// Progress reporting for the long jobs of AccesoDatos. The program's ProgressDialog
    /// implements it; the calls may come from a worker thread.
    /// </summary>
    public interface IProgressDialog
    {
        void SetIndeterminado(bool indeterminado);
        void SetTexto(string texto);
        void SetMaximo(int maximo);
        void ActualizarProgressBar(int valor);
    }
}

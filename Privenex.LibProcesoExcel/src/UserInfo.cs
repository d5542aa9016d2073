using System;
using System.Security.Principal;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// The current user. DomainUser and UserName come from the running identity; the group values
    /// are set by the caller from ObtenerGrupoUsuario and Get_GestionCatalogosUsuarios.
    /// </summary>
    public static class UserInfo
    {
        public static int idGrupo { get; set; }
        public static bool AplicarGestionCatalogosUsuarios { get; set; }
        public static string DomainUser { get { return WindowsIdentity.GetCurrent().Name; } }
        public static string UserName { get { return Environment.UserName; } }
    }
}

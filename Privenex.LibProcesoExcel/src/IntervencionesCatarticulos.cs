/*
 * Link row tying a catarticulos item, by catalogue and article id, to an intervention number. The
 * three-part key lets one article hold several interventions.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    public class IntervencionesCatarticulos
    {
        [Key,Column(Order=0)]
        public string IdCatalogo { get; set; }

        [Key,Column(Order=1)]
        public string IdArticulo { get; set; }

        [Key,Column(Order=2)]
        public int IdIntervencion { get; set; }

        public virtual catarticulos catarticulos { get; set; }

         
    }
}

using System;
using System.Collections.Generic;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// Two links are the same when catalog, article and intervention are.
    /// </summary>
    public class IntervencionesCatarticulosEqualityComparer : IEqualityComparer<IntervencionesCatarticulos>
    {
        public bool Equals(IntervencionesCatarticulos x, IntervencionesCatarticulos y)
        {
            return x.IdCatalogo == y.IdCatalogo && x.IdArticulo == y.IdArticulo && x.IdIntervencion == y.IdIntervencion;
        }

        public int GetHashCode(IntervencionesCatarticulos obj)
        {
            return Tuple.Create(obj.IdCatalogo, obj.IdArticulo, obj.IdIntervencion).GetHashCode();
        }
    }

    /// <summary>
    /// Two extra-information rows are the same when catalog, article and information id are.
    /// </summary>
    public class InformacionAdicionalCatarticulosEqualityComparer : IEqualityComparer<InformacionAdicionalCatarticulos>
    {
        public bool Equals(InformacionAdicionalCatarticulos x, InformacionAdicionalCatarticulos y)
        {
            return x.IdCatalogo == y.IdCatalogo && x.IdArticulo == y.IdArticulo && x.IdInformacionAdicional == y.IdInformacionAdicional;
        }

        public int GetHashCode(InformacionAdicionalCatarticulos obj)
        {
            return Tuple.Create(obj.IdCatalogo, obj.IdArticulo, obj.IdInformacionAdicional).GetHashCode();
        }
    }
}

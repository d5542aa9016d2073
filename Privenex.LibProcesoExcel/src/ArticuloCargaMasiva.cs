/*
 * Plain data holder for one article row of a bulk load: catalogue and article numbers,
 * description, unit, price, origin, NCM and suffix values, free-text observations, a list of
 * intervention codes and a key/value map of extra information. Its only behaviour is
 * IntervencionesStr, which flattens the intervention list into one comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Privenex.LibProcesoExcel
{
    public class ArticuloCargaMasiva
    {
        public string ArticuloNro { get; set; }
        public string CatalogoNro { get; set; }
        public string Descripcion { get; set; }
        public string UnidadDeclarada { get; set; }
        /// <summary>
        /// Price, net kg per unit and declared quantity are nullable here, so an absent value stays
        /// distinct from zero; ArticuloExcel holds Unitario and CantidadDeclarada as plain decimal.
        /// </summary>
        public Nullable<decimal> Unitario { get; set; }
        public string PaisOrigen { get; set; }
        public Nullable<decimal> KgNetoUnitario { get; set; }
        public string NCM { get; set; }
        public string Otros { get; set; }
        public string EstadoNCM { get; set; }
        public Nullable<decimal> CantidadDeclarada { get; set; }

        public string Sufijos { get; set; }   
        public string DescripcionMaria { get; set; }
        public string ITFiller { get; set; }
        public string Marca { get; set; }
        public string Modelo { get; set; }
        public string Presentacion { get; set; }
        public string EstadoMercaderia { get; set; }
        public string EstadoArticulo { get; set; }
        public string DJCP { get; set; }

        //chequeo de sufijos
        public string SufijoABAI { get; set; }
        public string SufijoAE { get; set; }
        public string SufijoAF { get; set; }
        public string SufijoAG { get; set; }
        public string SufijoAH { get; set; }
        public string SufijoAI { get; set; }
        public string SufijoAR { get; set; }
        public string SufijoAS { get; set; }
        /// <summary>
        /// Unlike the string suffixes above, the Z* suffixes hold nullable integers, so null means
        /// no value and is not the same as 0.
        /// </summary>
        public Nullable<int> SufijoZA { get; set; }
        public Nullable<int> SufijoZB { get; set; }
        public Nullable<int> SufijoZC { get; set; }
        public Nullable<int> SufijoZD { get; set; }
        public Nullable<int> SufijoZE { get; set; }
        public Nullable<int> SufijoZF { get; set; }
        public Nullable<int> SufijoZG { get; set; }

        public string SufijosParcial { get; set; }

        //Observaciones 
        public string Observaciones1 { get; set; }
        public string Observaciones2 { get; set; }
        public string Observaciones3 { get; set; }
        public string Observaciones4 { get; set; }
        public string Observaciones5 { get; set; }
        public string Observaciones6 { get; set; }
        public string Observaciones7 { get; set; }
        public string Observaciones8 { get; set; }
        public string Observaciones9 { get; set; }

        /// <summary>
        /// Neither collection is initialised by this class; whoever builds the object must assign
        /// them.
        /// </summary>
        public List<string> Intervenciones { get; set; }
        public Dictionary<string, string> InformacionAdicional { get; set; }
        /// <summary>
        /// Joins the intervention codes with commas and no spaces, e.g. ["A1","B2"] gives "A1,B2"
        /// and an empty list gives ""; reading it while Intervenciones is null throws
        /// ArgumentNullException from string.Join.
        /// </summary>
        public string IntervencionesStr
        {
            get
            {
                return string.Join(",", Intervenciones);
            }
        }
    }
}

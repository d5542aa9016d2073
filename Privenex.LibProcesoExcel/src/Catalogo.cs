/*
 * Maps the table catalogo: a catalogue id of at most 20 characters, a description, a suffix field
 * and a read-only display label.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    [Table("catalogo")]
    public class catalogo
    {
        [Key,StringLength(20)]
        public string idcatalogo { get; set; }

        [StringLength(100)]
        public string descripcion { get; set; }

        [StringLength(20)]
        public string sufijoAA { get; set; }

        /// <summary>
        /// Omite de mapping a la tabla
        /// </summary>
        [NotMapped]
        public String descripcionConId
        {
            // Id "A1" and description "Ropa" give "A1 - Ropa"; a null description leaves "A1 - ",
            // because string concatenation treats null as empty.
            get { return idcatalogo + " - " + descripcion; }
        }
        
    }
}

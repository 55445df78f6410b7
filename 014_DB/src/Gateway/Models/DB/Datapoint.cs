/*
 * Maps a row of the Datapoint table; Tag and ProjectReferenceID both carry Key attributes, and
 * Value holds the sample as a string whose kind ValueType records.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gateway.Models.DB
{
    /// <summary>
    /// Data transfer object for a Datapoint
    /// </summary>
    [Table("Datapoint")]
    public class Datapoint
    {
        [Key]
        public EnergyKey Tag { get; set; }
        [Required]
        public SampleKind ValueType { get; set; }
        public string Value { get; set; }
        public DateTime Timestamp { get; set; }
        [Key]
        public string ProjectReferenceID { get; set; }
        [ForeignKey("ProjectReferenceID")]
        public Project Project { get; set; }
    }
}

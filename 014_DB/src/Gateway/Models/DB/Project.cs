/*
 * Maps a row of the Project table keyed by the string ID; Datapoints lists the rows whose
 * ProjectReferenceID refers back to this ID.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gateway.Models.DB
{
    /// <summary>
    /// Data transfer object for a Project
    /// </summary>
    [Table("Project")]
    public class Project
    {
        [Key]
        public string ID { get; set; }
        public string AuthToken { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public ICollection<Datapoint> Datapoints { get; set; }
    }
}

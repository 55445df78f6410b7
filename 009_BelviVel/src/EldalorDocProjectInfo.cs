/*
 * Holds the project's author and its creation and revision date text. Its parent is the project.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocProjectInfo : EldalorDocBase
    {
        public string Author { get; set; }
        public string CreationDate { get; set; }
        public string RevisionDate { get; set; }

        public EldalorDocProjectInfo() :
            this(string.Empty, null)
        {
        }

        /// <summary>
        /// Both dates get the same local time text, built as two-digit day and month, a four-digit
        /// year, then 24-hour hours and minutes. For example, one minute past midnight gives time
        /// text "00:01".
        /// </summary>
        public EldalorDocProjectInfo(string name, EldalorDocBase parent)
            : base(name, parent)
        {
            string now = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            CreationDate = now;
            RevisionDate = now;
        }

        public override void Add(EldalorDocBase eldalorDoc)
        {
            throw new System.NotImplementedException();
        }

        public override void InsertAt(int index, EldalorDocBase eldalorDoc)
        {
            throw new System.NotImplementedException();
        }

        public override void Remove(EldalorDocBase eldalorDoc)
        {
            throw new System.NotImplementedException();
        }

        public override void RemoveByGuid(Guid guid)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase FindByGuid(Guid guid)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase FindByName(string name)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase CreateChild(string name)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            throw new System.NotImplementedException();
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            throw new System.NotImplementedException();
        }

        public override int GetPosition()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The cast gives null when there is no parent and throws InvalidCastException when the
        /// parent is not an EldalorDocProject.
        /// </summary>
        public override EldalorDocProject Project
        {
            get { return (EldalorDocProject)this.Parent; }
        }
    }
}

/*
 * Wraps a single display block for a control display state. DisplayBlock reads the first entry of
 * DisplayBlocks, and its setter replaces the whole list with the new block. CreateChild builds an
 * image or text block through that setter. The other EldalorDocBase members, including Project and
 * Accept, throw NotSupportedException.
 */
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace BelviVel
{
  /// <summary>
  /// Holds at most one display block, an image or a text, for a control display state. The
  /// tree-editing members inherited from EldalorDocBase are not supported here.
  /// </summary>
  [Serializable]
  public class EldalorDocCtrlDisplayElement : EldalorDocBase
  {
    /// <summary>
    /// The getter returns null when the list is empty. The setter clears the list before adding, so
    /// assigning null leaves the list empty.
    /// </summary>
    public EldalorDocBase DisplayBlock 
    {
      get
      {
        EldalorDocBase result = null;
        if( DisplayBlocks.Count > 0 )
        {
          result = DisplayBlocks[ 0 ];
        }
        return result;
      }
      set
      {
        DisplayBlocks.Clear();
        if( value != null )
          DisplayBlocks.Add( value );
      }
    }
    public IList<EldalorDocBase> DisplayBlocks { get; set; }
    public EldalorDocCtrlDisplayElement( String name, EldalorDocCtrlDisplayState parent) 
      : base( name, parent )
    {
      DisplayBlocks = new List<EldalorDocBase>();
    }

    /// <summary>
    /// blockType is compared, case-sensitively, with the simple class name, for example
    /// "EldalorDocTextBlock". The name argument is not used, an unmatched type returns null, and a
    /// null blockType throws NullReferenceException. Parent is set on the block read back through
    /// the getter, which is the block just stored.
    /// </summary>
    public override EldalorDocBase CreateChild(String name, String blockType) 
    {
      if (blockType.Equals(typeof(EldalorDocImageBlock).Name)) 
      {
        DisplayBlock = new EldalorDocImageBlock();
        DisplayBlock.Parent = this;
        return DisplayBlock;
      }
      if (blockType.Equals(typeof(EldalorDocTextBlock).Name)) 
      {
        DisplayBlock = new EldalorDocTextBlock();
        DisplayBlock.Parent = this;
        return DisplayBlock;
      }
      return null;
    }

    #region EldalorDocBase Members
    public override EldalorDocProject Project 
    {
        get 
        { 
           throw new NotSupportedException();
        }
    }

    public override void Add(EldalorDocBase eldalorDoc) 
    {
      throw new NotSupportedException();
    }

    public override void InsertAt(int index, EldalorDocBase eldalorDoc) 
    {
      throw new NotSupportedException();
    }

    public override void Remove(EldalorDocBase eldalorDoc) 
    {
      throw new NotSupportedException();
    }

    public override void RemoveByGuid(Guid guid) 
    {
      throw new NotSupportedException();
    }

    public override EldalorDocBase FindByGuid(Guid guid) 
    {
      throw new NotSupportedException();
    }

    public override EldalorDocBase FindByName(String name) 
    {
        throw new NotSupportedException();
    }

    public override EldalorDocBase CreateChild(String name) 
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Because this throws, a visitor cannot reach this element through Accept.
    /// </summary>
    public override R Accept<R>(EldalorDocVisitor<R> visitor) 
    {
      throw new NotSupportedException();
    }

    public override int GetPosition()
    {
      throw new NotSupportedException();
    }
    #endregion
  }
}

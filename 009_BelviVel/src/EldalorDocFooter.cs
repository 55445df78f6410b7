/*
 * Lays out a footer as three quick-link areas, left, center and right, created in that order in
 * the constructor so the fixed indices 0, 1 and 2 find them. Add, InsertAt and Remove route a
 * quick link by its Area text to the matching area, and the center area takes at most one link.
 * Lookup and removal by guid go through the three areas rather than the footer's own child list.
 */
using System;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocFooter : EldalorDocContainer
  {
    /// <summary>
    /// Indices into Children that depend on the constructor adding the areas in left, center, right
    /// order.
    /// </summary>
    private const int QUICK_LINK_LEFT = 0;
    private const int QUICK_LINK_CENTER = 1;
    private const int QUICK_LINK_RIGHT = 2;

    public EldalorDocQuickLinks LeftQuickLinks
    {
      get
      {
        if (Children != null && Children.Count > 0)
        {
          return Children[QUICK_LINK_LEFT] as EldalorDocQuickLinks;
        }

        return null;
      }
    }

    /// <summary>
    /// Relies on the constructor having added all three areas; the Count check only rules out an
    /// empty list.
    /// </summary>
    public EldalorDocQuickLinks CenterQuickLinks
    {
      get
      {
        if (Children != null && Children.Count > 0)
        {
          return Children[QUICK_LINK_CENTER] as EldalorDocQuickLinks;
        }

        return null;
      }
    }

    public EldalorDocQuickLinks RightQuickLinks
    {
      get
      {
        if (Children != null && Children.Count > 0)
        {
          return Children[QUICK_LINK_RIGHT] as EldalorDocQuickLinks;
        }

        return null;
      }
    }

    /// <summary>
    /// True only when the center area holds exactly one link, which is the most that Add and
    /// InsertAt allow it.
    /// </summary>
    public bool IsCenterAreaOccupied
    {
      get
      {
        return this.CenterQuickLinks != null
            && this.CenterQuickLinks.Children != null
            && this.CenterQuickLinks.Children.Count == 1;
      }
    }

    /// <summary>
    /// Calls base.Add so the areas become direct children in index order, instead of going through
    /// the Area routing of the Add override below.
    /// </summary>
    public EldalorDocFooter (string name, EldalorDocBase parent)
      : base (name, parent)
    {
      base.Add (new EldalorDocQuickLinks ("FooterLeft", this, EldalorDocQuickLinks.QuickLinksArea.Left));
      base.Add (new EldalorDocQuickLinks ("FooterCenter", this, EldalorDocQuickLinks.QuickLinksArea.Center));
      base.Add (new EldalorDocQuickLinks ("FooterRight", this, EldalorDocQuickLinks.QuickLinksArea.Right));
    }


    #region EldalorDocBase_Members

    /// <summary>
    /// Routes a quick link by its Area string. Any other element type, or an unknown area, is
    /// silently ignored. A link with Area "FooterCenter" is added only while the center area is
    /// empty, so a second such link is dropped.
    /// </summary>
    public override void Add (EldalorDocBase eldalorDoc)
    {
      EldalorDocQuickLink ql = eldalorDoc as EldalorDocQuickLink;

      if (ql != null)
      {
        switch (ql.Area)
        {
          case "FooterLeft":

            if (LeftQuickLinks != null)
            {
              LeftQuickLinks.Add (ql);
            }
            break;

          case "FooterCenter":

            if (CenterQuickLinks != null)
            {
              if (CenterQuickLinks.Children.Count == 0)
              {
                CenterQuickLinks.Add (ql);
              }
            }
            break;

          case "FooterRight":

            if (RightQuickLinks != null)
            {
              RightQuickLinks.Add (ql);
            }
            break;

          default:
            // erroneous case
            break;
        }
      }
    }

    /// <summary>
    /// Uses the same routing as Add. The index is relative to the chosen area's children, and
    /// center inserts are likewise dropped once that area holds a link.
    /// </summary>
    public override void InsertAt (int index, EldalorDocBase eldalorDoc)
    {
      EldalorDocQuickLink ql = eldalorDoc as EldalorDocQuickLink;

      if (ql != null)
      {
        switch (ql.Area)
        {
          case "FooterLeft":

            if (LeftQuickLinks != null)
            {
              LeftQuickLinks.InsertAt (index, ql);
            }
            break;

          case "FooterCenter":

            if (CenterQuickLinks != null)
            {
              if (CenterQuickLinks.Children.Count == 0)
              {
                CenterQuickLinks.InsertAt (index, ql);
              }
            }
            break;

          case "FooterRight":

            if (RightQuickLinks != null)
            {
              RightQuickLinks.InsertAt (index, ql);
            }
            break;

          default:
            // erroneous case
            break;
        }
      }
    }

    /// <summary>
    /// Works in two passes: removal routed by Area, then a membership search over all three areas.
    /// Elements missed by the routed pass, such as other element types or links whose Area does not
    /// match where they sit, are removed by the membership search.
    /// </summary>
    public override void Remove (EldalorDocBase eldalorDoc)
    {
      EldalorDocQuickLink ql = eldalorDoc as EldalorDocQuickLink;

      if (ql != null)
      {
        switch (ql.Area)
        {
          case "FooterLeft":

            if (LeftQuickLinks != null)
            {
              LeftQuickLinks.Remove (ql);
            }

            break;

          case "FooterCenter":

            if (CenterQuickLinks != null)
            {
              if (CenterQuickLinks.Children.Count == 0)
              {
                CenterQuickLinks.Remove (ql);
              }
            }
            break;

          case "FooterRight":

            if (RightQuickLinks != null)
            {
              RightQuickLinks.Remove (ql);
            }
            break;

          default:
            // erroneous case
            break;
        }
      }

      // Alternative search, if call did not have valid type.
      if (LeftQuickLinks != null && CenterQuickLinks != null && RightQuickLinks != null)
      {
        if (LeftQuickLinks.Contains (eldalorDoc))
        {
          LeftQuickLinks.Remove (eldalorDoc);
        }
        else if (CenterQuickLinks.Contains (eldalorDoc))
        {
          CenterQuickLinks.Remove (eldalorDoc);
        }
        else if (RightQuickLinks.Contains (eldalorDoc))
        {
          RightQuickLinks.Remove (eldalorDoc);
        }
      }
    }

    /// <summary>
    /// Asks each area in turn to find the guid in its subtree, and calls Remove on the area that
    /// found it. It stops after the first hit, so at most one element is removed.
    /// </summary>
    public override void RemoveByGuid (Guid guid)
    {
      for (int i = 0; i < Children.Count; ++i)
      {
        EldalorDocBase eldalorDocCurChild = Children[i];

        if (eldalorDocCurChild != null)
        {
          EldalorDocBase eldalorDocToRemove = eldalorDocCurChild.FindByGuid (guid);

          if (eldalorDocToRemove != null)
          {
            eldalorDocCurChild.Remove (eldalorDocToRemove);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Searches left, then center, then right, and returns the first match or null. Assumes all
    /// three areas exist, as the constructor ensures.
    /// </summary>
    public override EldalorDocBase FindByGuid (Guid guid)
    {
      EldalorDocBase retVal = LeftQuickLinks.FindByGuid (guid);

      if (retVal == null)
      {
        retVal = CenterQuickLinks.FindByGuid (guid);
      }

      if (retVal == null)
      {
        retVal = RightQuickLinks.FindByGuid (guid);
      }

      return retVal;
    }
    #endregion
  }
}

using System;

namespace BelviVel
{
   [Serializable]
   public class EldalorDocConnection : EldalorDocContainer
   {
      #region [private/protected] ----------------------------- member variables
      #endregion [private/protected] -------------------- member variables

      #region [public] ------------------------------------------ constants

      // Function types of the sheet configuration's functions (the ids of the converter's
      // function sheets); the prefixed ones are followed by the instance, e.g. "status_1".
      public const string C_TAG_CONNECTION_TYPE_CALLSEVEDSCENE = "time_switch";
      public const string C_TAG_CONNECTION_TYPE_CHART = "chart";
      public const string C_TAG_CONNECTION_TYPE_SENSOR = "user_funcs";
      public const string C_TAG_CONNECTION_TYPE_LOGIC = "scene_control";
      public const string C_TAG_CONNECTION_TYPE_WEATHER = "weather";
      public const string C_TAG_CONNECTION_TYPE_SITE_PREFIX = "status_";
      public const string C_TAG_CONNECTION_CENTRAL_SITE_PREFIX = "central_";
      public const string C_TAG_CONNECTION_EMBEDDED_URL_SITE_PREFIX = "camera_and_websites_";

      #endregion [public] --------------------------------------- constants

      #region [public] ------------------------------------------ constructors

      public EldalorDocConnection ()
         :base (string.Empty, null)
      {
      }

      public EldalorDocConnection (string name, EldalorDocBase parent)
         : base (name, parent)
      {
      }

      /// <summary>
      /// Create child in parent relation
      /// </summary>
      /// <param name="name">Name of the component</param>
      /// <returns>Baseobject of this component</returns>
      public override EldalorDocBase CreateChild (string name)
      {
         // always Ga connection
         EldalorDocKnxGaConnection obj = new EldalorDocKnxGaConnection (name, this);
         // The child is attached to this container before it is returned.
         this.Add (obj);
         
         return obj;
      }

      /// <summary>
      /// This method creates the childs dependent on the used xml token in XML-File.
      /// </summary>
      /// <param name="xmlToken">Komponente, die lt. XML-File erzeugt werden soll.</param>
      /// <param name="name">Name of the component</param>
      /// <returns>Baseobject of this component</returns>
      public override EldalorDocBase CreateChild (string xmlToken, string name)
      {
         EldalorDocBase baseObj = null;
         // Both tokens produce a EldalorDocKnxGaConnection. Any other token returns null and adds no
         // child, so callers must check for null.
         if (xmlToken == "Connection")
         {
            // This goes through CreateChild(name), which already adds the child, so it must not be
            // added again here.
            baseObj = CreateChild (name);
         } else if (xmlToken == "KnxGaConnection")
         {
            baseObj = new EldalorDocKnxGaConnection (name, this);
            this.Add (baseObj);
         }
         return baseObj;
      }

      #endregion [public] --------------------------------------- constructors

      #region [public] -------------------------------------- Fields and properties

      public enum eConnectionType
      {
         Symbolic,
         Direct
      }
      #endregion [public] ------------------------------- Fields and properties
   }
}

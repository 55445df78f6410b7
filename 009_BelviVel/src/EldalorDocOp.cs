/*
 * Abstract base for document operations. At construction each operation stores its element and
 * takes the element's project, which also becomes the executor, along with the element's position.
 * Subclasses store their kind in m_OpType through SetOpType and check their data through
 * IsDataValid. With a null element, as EldalorDocOpList passes, the project, executor and position
 * stay unset.
 */
namespace BelviVel
{
	public abstract class EldalorDocOp
	{
		public enum ELROVEXDocOpType
		{
			docOpNone,
			docOpCreateBuilding,
			docOpCreateLevel,
			docOpCreateRoom,
			docOpCreateControlGroup,
			docOpCreateControl,
			docCreateFavourite,
			docOpCreateQuickLink,
			docOpCreateTimeSwitch,
			docOpCreateChart,
			docOpDelete,
			docOpPaste,
			docOpUndelete,
			docOpUndoChange,
			docOpChange,
			docOpFunctionsChange,
			docOpWeatherValuesChange,
			docOpCreateGroupRangeOrAddress,
			docOpChangeGroupRangeOrAddress,
			docOpList,
			docOpDeleteAddressContainer,
			docOpUnDeleteAddressContainer,
			docOpDeleteAddress,
			docOpUnDeleteAddress,
			docOpChangeCsChartsConfiguration,
			docOpChangeGenericConnectionChannelConf_TimeSwitch,
			docOpChangeGenericConnectionChannelConf_StoreScene,
			docOpCreateEmbeddedUrlControl,
			docOpImportEtsProject,
			docOpStatusSiteChange,
			docOpCentralSiteChange
		}

		#region "Attributes"
		/// <summary>
		/// Stays docOpNone until a subclass's SetOpType assigns it.
		/// </summary>
		protected ELROVEXDocOpType m_OpType = ELROVEXDocOpType.docOpNone;
		#endregion

		#region "Init"
		public EldalorDocOp(EldalorDocBase docBase)
		{
			Element = docBase;
			Init();
		}

		protected void Init()
		{
			if (Element != null) {
				CurrentProject = Element.Project;
				// The executor is the project itself, not the element the operation acts on.
				Executor = CurrentProject;
				Position = Element.GetPosition();
			}
		}
		#endregion

		public abstract bool IsDataValid();
		public abstract void SetOpType();

		public virtual ELROVEXDocOpType OpType { get { return m_OpType; } }

		public EldalorDocBase Executor { get; set; }

		public virtual EldalorDocBase Element { get; set; }

		public int Position { get; set; }

		public EldalorDocProject CurrentProject { get; set; }
	  
		public EldalorDocBase SelectElementAfterOperation { get; set; }
	}
}

/*
 * A composite operation that holds other operations and is valid only when every one of them is
 * valid; an empty list counts as valid.
 */
using System.Collections.Generic;

namespace BelviVel
{
	public class EldalorDocOpList : EldalorDocOp
	{
		#region"Accessor"
		public IList<EldalorDocOp> OpList { get; private set; }
		#endregion

		#region "Prepare"
		public EldalorDocOpList() : base(null)
		{
			OpList = new List<EldalorDocOp>();
			SetOpType();
		}
		#endregion


		public override bool IsDataValid()
		{
			bool result = true;
			
			// Stops at the first invalid operation.
			foreach (EldalorDocOp op in OpList) {
				result = result && op.IsDataValid();
				if (! result) {
					break;
				}
			}

			return result;
		}

		public override void SetOpType()
		{
			m_OpType = ELROVEXDocOpType.docOpList;
		}
	}
}

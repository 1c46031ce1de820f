/*
 * Declares the internal contract for an object on a page. It joins IOperatable, IUndoable and
 * IDrawable and adds queries for identity, type, count, bounds, rotation, magnification, order,
 * selection and highlight. It also declares manipulation calls: move, rotate, rescale, reorder,
 * data get and set, grouping, UI element creation and release, and child attachment.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.SHPenControl
{
	internal interface IObjectControl : IOperatable, IUndoable, IDrawable
	{
		// GetPropertyFunctions
		ObjectId GetObjectId();
		SHPenData.Types.ObjectTypes GetObjectType();
		Int32 GetObjectCount();
		ObjectValue GetObjectValue(Boolean isReference=true);
		Dictionary<ObjectId, IObjectControl> GetChildren();
		void GetAllObjects(ref System.Collections.ObjectModel.Collection<IObjectControl> results);
		System.Collections.ObjectModel.Collection<IObjectControl> GetAllChildrenWithoutParentControl();
		Rect GetObjectRect();
		Rect GetRect();
		Rect GetRotateRect();
		Double GetRotation();
		Dimension GetMagnification();
		Int32 GetOrder();
		Boolean IsSelected();
		Boolean IsHighlighted();

		// ManipulationFunctions
		Boolean Move(Rect rect, Boolean force=false);
		Boolean Rotate(Double angle);
		Boolean Rescale(Dimension mag, Boolean force=false);

		void MoveControl(Rect rect);
		void RescaleControl(Dimension mag);

		Boolean Reordering(Int32 position);
		void SetObjectData(BaseData setData, Boolean force=false);
		BaseData GetObjectData(Boolean isReference=true);

		Int32 GetObjectByte();

		// Manage Highlight
		void SetHighlight(Boolean highlight);
		void SetGroupId(String groupId);

		void CreateUIElement(BaseData baseData=null);
		void ReleaseUIElement();
		/// <summary>
		/// The absolute setters and getters pair by type, matching Move, Rotate and Rescale: Rect
		/// for move, Double for rotation, Dimension for rescale.
		/// </summary>
		void SetAbsoluteMove(Rect value);
		void SetAbsoluteRotate(Double value);
		void SetAbsoluteRescale(Dimension value);
		Rect GetAbsoluteMove();
		Double GetAbsoluteRotate();
		Dimension GetAbsoluteRescale();

		void SetChild(IObjectControl control, Boolean isAttached=true);
		void SetChildAbsolutes(IObjectControl control);
		void RemoveChild(IObjectControl control);
		void RemoveAttachments();
		/// <summary>
		/// scaleX and scaleY are passed by ref, so the implementation receives the caller's factors
		/// and may overwrite them when checking against the minimum width, height and font size.
		/// </summary>
		void CheckScaleValue(Rect rect, Double minWidth, Double minHeight, Double minFontSize,
			ref Double scaleX, ref Double scaleY);
		void UpdateControl(BaseData baseData);
	}
}

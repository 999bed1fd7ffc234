/*
 * Gives read and write access to the user's DrawingArchive. The read-only base exposes the
 * Drawings list with lookups by type. The derived class adds drawings and changes the per-part
 * counters in each drawing's DrawingInfo.DrawingParts, queuing OnAdded or OnRemoved after each
 * part change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Technologies
{
	public abstract class DrawingWrapperReadOnly 
	{
		public readonly UserEvent<SceneObject> OnAdded = new UserEvent<SceneObject>("Drawings.OnAdded");
		public readonly UserEvent<SceneObject> OnRemoved = new UserEvent<SceneObject>("Drawings.OnRemoved");

		protected readonly DrawingArchive Data;

		protected DrawingWrapperReadOnly(User user)
		{
			Data = UpdatableUtils.MustBeUpdatable(user.GameData.DrawingArchive);
		}

		public ReadOnlyCollection<SceneObject> Drawings
		{
			get { return Data.Drawings.AsReadOnly(); }
		}

		public bool HasDrawingPart(DrawingPart part)
		{
			var drawing = GetDrawing(part.TypeId);

			// True only when a drawing of that type exists and its counter at index Part is above
			// zero.
			return drawing != null && drawing.DrawingInfo.DrawingParts[part.Part] > 0;
		}

		public SceneObject GetDrawing(int typeId)
		{
			return Data.Drawings.Find(so => so.TypeId == typeId);
		}

		public bool HasCompleteDrawing(int typeId)
		{
			for (var i = 0; i < Data.Drawings.Count; i++)
			{
				var so = Data.Drawings[i];

				// A drawing counts as complete only at Level 1, and the first match returns.
				if (so.TypeId == typeId && so.Level == 1)
				{
					return true;
				}
			}

			return false;
		}

		public SceneObject GetDrawingForTechnology(int typeId)
		{
			// Looks up TypeId typeId + 100, so typeId 5 finds the drawing with TypeId 105.
			return Data.Drawings.Find(so => so.TypeId == typeId + 100);
		}

		public Dictionary<float, string> GetDrawingOrTechnologyQuestImplProgress(QuestCompletion completion)
		{
			var progress = new Dictionary<float, string>();

			if (completion.ByDrawingOrTechnology == null)
			{
				return progress;
			}

		
			return progress;
		}
	}

	public class DrawingWrapper : DrawingWrapperReadOnly
	{
		public DrawingWrapper(User user) : base(user)
		{
		}

		public void AddDrawing(SceneObject drawing)
		{
			// Only one drawing per TypeId is allowed, and a duplicate throws
			// Drawing_AlreadyExists.
			if (GetDrawing(drawing.TypeId) != null)
				throw new ClientLogicException(ErrorCode.Drawing_AlreadyExists, "Drawing is already added");

			Data.Drawings.Add(drawing);
		}

		public void AddDrawingPart(DrawingPart part){
			var drawing = GetDrawing(part.TypeId);

			if (drawing == null)
			{
				// A part for an unknown type first creates a drawing of that type through
				// SceneObjectFactory and registers it.
				drawing = SceneObjectFactory.MakeDrawing(part.TypeId);

				AddDrawing(drawing);
			}

			drawing.DrawingInfo.DrawingParts[part.Part]++;

			// OnAdded is queued for every part added, including parts of a drawing that already
			// existed.
			OnAdded.Enqueue(drawing);
		}
		public void AddDrawingParts(List<DrawingPart> parts)
		{
			// Parts are applied in order, and if one throws, the earlier increments stay applied.
			foreach (var part in parts)
				AddDrawingPart(part);
		}

		public void RemoveDrawingPart(DrawingPart part)
		{
			var drawing = GetDrawing(part.TypeId);

			if (drawing == null)
				throw new ClientLogicException(ErrorCode.Drawing_NotFound, "Drawing was not found");

			// Counters never drop below zero, because removing from a zero count throws. The
			// drawing stays in the list even after all its counts reach zero.
			if (drawing.DrawingInfo.DrawingParts[part.Part] <= 0)
				throw new ClientLogicException(ErrorCode.Drawing_PartNotFound, "Drawing part was not found");

			drawing.DrawingInfo.DrawingParts[part.Part]--;

			OnRemoved.Enqueue(drawing);
		}
	}
}

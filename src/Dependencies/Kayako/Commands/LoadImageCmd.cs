/*
 * Fetches one attachment by attachment, post and ticket id and passes it to the support object
 * when found.
 */
using System;
using Assets.Model.Base;

namespace Assets.Dependencies.Kayako.Commands
{
    public class LoadImageCmd : BaseKayakoCmd
    {
        private readonly ISupport _support;

        private readonly int _attachmentId;
        private readonly int _postId;
        private readonly int _ticketId;

        public LoadImageCmd(ISupport support, int attachmentId, int postId, int ticketId)
            : base("Kayako.LoadImage")
        {
            _attachmentId = attachmentId;
            _postId = postId;
            _ticketId = ticketId;
            _support = support;
        }

        protected override void Action()
        {
            var image = _support.Client.Extensions.GetAttachmentById(_attachmentId, _postId, _ticketId);
            // A null result is silently ignored, so the support object hears nothing when the
            // attachment is missing.
            if (image != null)
            {
                _support.AttachmentWasLoaded(image);
            }
        }
    }
}

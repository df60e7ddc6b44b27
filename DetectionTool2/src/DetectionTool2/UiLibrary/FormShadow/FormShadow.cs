// The window-shadow types of DetectionTool2 (DetectionTool2.UiLibrary.FormShadow), missing from the
// parts: written from ShadowWindowing.ShadowWindow, the one shadow window of a form's edge.
using System;
using DetectionTool2.UiLibrary.FormShadow.Imports;

namespace DetectionTool2.UiLibrary.FormShadow
{
    /// <summary>The edge of the owner form that a shadow window lies along.</summary>
    internal enum ShadowEdge
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>A press on a shadow that asks for the owner to be resized from an edge or corner.</summary>
    internal class ResizingEventArgs : EventArgs
    {
        public ResizingEventArgs(ShadowEdge edge, HitTest hitTest)
        {
            Edge = edge;
            HitTest = hitTest;
        }

        public ShadowEdge Edge { get; private set; }

        public HitTest HitTest { get; private set; }
    }

    internal delegate void ResizingEventHandler(object sender, ResizingEventArgs e);

    /// <summary>The owner of a form's shadow windows; each ShadowWindow keeps a reference to it.</summary>
    internal class FormShadowDecorator
    {
    }
}

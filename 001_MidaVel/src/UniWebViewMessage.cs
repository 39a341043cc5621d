/*
 * Toolbar positions and transition edges for the web view; None is the default transition edge.
 */
using UnityEngine;

public enum UniWebViewToolbarPosition
{

    Top,

    Bottom
}

public enum UniWebViewTransitionEdge
{

    None,

    Top,

    Left,

    Bottom,

    Right
}

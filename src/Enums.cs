namespace Pentamino
{
    /// <summary>
    /// The view that PadViewDlg shows.
    /// </summary>
    public enum ActiveViewMode
    {
        UnknownMode,
        SolvingPuzzle,
        EditingPuzzle,
        ViewSolution
    }

    public enum PuzzleListMode
    {
        SelectToPlay,
        SelectToEdit
    }

    enum StylusCommand
    {
        Unknown,
        CurvedLine,
        MirrorOnHoriz,
        MirrorOnVert,
        RotateClockWise,
        RotateCounterClockWise,
        LeftStroke,
        RightStroke
    }

    enum LineDirection
    {
        Unknown,
        HorizLeft,
        HorizRight,
        VertUp,
        VertDown,
        SlopeRightUp,
        SlopeRightDown,
        SlopeLeftUp,
        SlopeLeftDown
    }

    enum PointPosition
    {
        LeftSide,
        RightSide
    }

    /// <summary>
    /// The twelve pentominoes; the files store a type by its number.
    /// </summary>
    enum FigureType
    {
        F, I, L, N, P, T, U, V, W, X, Y, Z
    }
} // Pentamino

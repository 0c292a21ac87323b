/// <summary>
/// What the viewer is showing now (CommonVariables.PPTStatus and the states saved beside it).
/// </summary>
public enum showStatus
{
    emptyState,         //nothing shown
    rotatingRibbon,     //the ring of pages
    playingAnim,        //a page is flying out or back
    showingPlane,       //one page shown in front
    zoomingState,       //the shown page zoomed or panned
    combineState,       //the pages laid out by the crystal menu (wall, random, flower)
    changingShape,      //a layout change is running
    modelState          //a 3D model is shown
}

/// <summary>
/// The layout of combineState. The grid is called wallState where SmartCrystalControl picks it and
/// normalState where ChangeShape lays it out: both names are the one grid layout.
/// </summary>
public enum subShowStatus
{
    normalState,
    wallState = normalState,
    randomState,
    flowerState
}

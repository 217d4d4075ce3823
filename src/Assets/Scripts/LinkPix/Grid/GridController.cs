/*
 * Runs a link puzzle grid. It builds one cell controller per puzzle cell, splits them into
 * numbered end cells and plain path cells, and builds one solution per path id. Touch events from
 * the cells drive a drag: touch-down starts a chain, touch-enter extends or trims it, and touch-up
 * cancels an unfinished chain or asks the touched cell to undo its completed link. A chain is
 * finished when its length matches the first cell's number and it ends on a matching numbered
 * cell. Finished chains go into m_completedLinks, are painted on the drawable grid and are passed
 * to OnRequestSave, after which puzzle completion and hint availability are rechecked. Initialise
 * must run first because it creates every list the other methods read.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkOverlay;
using DG.Tweening;
using UnityEngine;
using CoreFramework;
using TelmeLor;
using CoreFramework.ArchitectureUtils;

namespace LinkPix
{
    public class GridController : Controller
    {

        /// <summary>
        /// Resources path of the text effect that RunSolution spawns each time a hint completes a
        /// path.
        /// </summary>
        private const string k_linkTextPrefab = "Prefabs/LinkTextEffect";

        private CellFactory m_cellFactory;

        /// <summary>
        /// Raised with false when a drag or the outro starts, and with true when a drag ends or a
        /// completion animation finishes.
        /// </summary>
        public event System.Action<bool> OnCanShowAd;

        private AudioService m_audioService;
        /// <summary>
        /// Carries the current chain length, and 0 whenever the chain is cleared.
        /// </summary>
        public event System.Action<int> OnLinkLengthChanged;
        public event System.Action OnPuzzleComplete;
        public event System.Action<bool> OnSolutionAvailableChange;
        /// <summary>
        /// Receives the live m_completedLinks list itself after every add, remove or clear, not a
        /// copy made here.
        /// </summary>
        public event System.Action<List<List<CellController>>> OnRequestSave;
        /// <summary>
        /// Raised instead of starting a chain when hint mode is on and an incomplete cell is
        /// touched.
        /// </summary>
        public event System.Action<CellController> OnRequestCellSolution;
        public GridView m_gridView {get; private set;}
        private PuzzleData m_puzzleData;
        

        //List of controllers for the cells being chosen
        private List<CellController> m_selectedCells;
        /// <summary>
        /// The first cell fixes the target length and colour of the chain. This field,
        /// m_lastSelectedCell and m_selectedCells are all null whenever no drag is held.
        /// </summary>
        private CellController m_firstSelectedCell;
        /// <summary>
        /// The cell the chain currently ends on. It is used for the adjacency test and to ignore
        /// repeated enters on the same cell.
        /// </summary>
        private CellController m_lastSelectedCell;
        /// <summary>
        /// The first cell's colour lightened 30% toward white, shared by every cell in the current
        /// chain.
        /// </summary>
        private Color m_selectionColour;
        /// <summary>
        /// Each inner list is one finished chain in selection order. Chains restored from saved
        /// progress and solution cell lists applied by hints are stored here too.
        /// </summary>
        private List<List<CellController>> m_completedLinks;

        /// <summary>
        /// Indexed row-major as x + y * width. FindPath and the saved-progress ids rely on this
        /// order.
        /// </summary>
        private List<CellController> m_cellControllers;
        /// <summary>
        /// Cells with m_numLinks &gt; 0. Only these are checked for puzzle completion.
        /// </summary>
        private List<CellController> m_cellEndControllers;
        /// <summary>
        /// Cells with no number. They are visibility-tested only when zoomed in.
        /// </summary>
        private List<CellController> m_cellPathControllers;
        /// <summary>
        /// At most one entry per path id, built in Initialise.
        /// </summary>
        private List<SolutionData> m_solution;

        //Tracks the current mouse down state
        private bool m_touchHeld = false;

        //Save the number of touches last frame
        private int m_lastTouchCount;

        /// <summary>
        /// Turned off while a scroll gesture runs, while touch is disabled and once the puzzle is
        /// complete.
        /// </summary>
        private bool m_cellTouchEnabled;
        private bool m_puzzleComplete;

        private bool m_visibilityTestEnabled;
        /// <summary>
        /// Remembers whether path cells were being tested, so they are made invisible once when the
        /// zoom drops below the threshold.
        /// </summary>
        private bool m_pathControllersEnabled;
        private bool m_hintEnabled;

        /// <summary>
        /// Lets HighlightUnusedCells skip calls that would not change the state.
        /// </summary>
        private bool m_cellsHighlighted;

        /// <summary>
        /// Stores the view and puzzle data, and resolves the cell factory and the audio service.
        /// </summary>
        public GridController(LocalDirector localDirector,
                              GridView view,
                              DynamicBackgroundView backgroundView,
                              PuzzleData puzzleData) : base(localDirector)
        {
            m_gridView = view;
            m_puzzleData = puzzleData;
            m_cellFactory = localDirector.GetFactory<CellFactory>();
            m_audioService = GlobalDirector.Service<FrameworkOverlay.AudioService>();
        }
        

        /// <summary>
        /// Creates all cell controllers and the solution list, lays out the grid view, then
        /// restores saved chains and wires scroll events.
        /// </summary>
        public void Initialise(PuzzleProgressData puzzleProgressData)
        {
            m_completedLinks = new List<List<CellController>>();

            //Create all views and their controllers
            m_cellControllers = new List<CellController>();
            m_cellEndControllers = new List<CellController>();
            m_cellPathControllers = new List<CellController>();
            m_solution = new List<SolutionData>();

            // Load must run before the width, height and cell data are read below.
            m_puzzleData.Load();
            for(int y = 0; y < m_puzzleData.m_height; y++)
            {
                for(int x = 0; x < m_puzzleData.m_width; x++)
                {
                    // Row-major index. On a 5-wide grid, the cell at x=2, y=3 gets index 17.
                    int i = x + y * m_puzzleData.m_width;
                    CellController cellController = m_cellFactory.CreateGridCell(m_puzzleData.m_puzzleCellData.m_cellData[i], i, m_gridView.m_cellPrefab);
                    // These subscriptions are undone in DestroyCells.
                    cellController.OnCellTouchDown += OnCellTouchDown;
                    cellController.OnCellTouchUp += OnCellTouchUp;
                    cellController.OnCellTouchEnter += OnCellTouchEnter;
                    cellController.m_gridPosition = new Vector2(x, y);
                    m_cellControllers.Add(cellController);
                    // Numbered cells are activated right away and tracked as end cells.
                    if(cellController.m_cellData.m_numLinks > 0)
                    {
                        cellController.m_cellView.gameObject.SafeSetActive(true);
                        m_cellEndControllers.Add(cellController);
                    }
                    else
                    {
                        m_cellPathControllers.Add(cellController);
                    }
                   
                }
            }

            // The first numbered cell found for each path id seeds its SolutionData.
            // SolutionForPath skips later cells with the same id, so the two numbered ends of one
            // path give a single entry.
            foreach(var cellController in m_cellControllers)
            {
                if(cellController.m_cellData.m_numLinks > 0 && !SolutionForPath(cellController.m_cellData.m_pathId))
                {
                    SolutionData solutionData = new SolutionData(cellController, m_cellControllers);
                    m_solution.Add(solutionData);
                }
            }

            //Setup out grid view which will, in turn, setup the cell views
            //as well as the dynamic background
            m_gridView.Initialise(m_cellControllers, m_puzzleData);

            // Each saved id list becomes a completed chain coloured with its first cell's colour,
            // marked complete with no callback and painted straight onto the drawable grid. The
            // ids index m_cellControllers, so saved data must match this grid's layout.
            foreach(PuzzleProgressLinkData linkData in puzzleProgressData.m_links)
            {
                List<CellController> cellControllers = new List<CellController>();
                foreach(int id in linkData.m_cellIds)
                {
                    CellController cellController = m_cellControllers[id];
                    cellController.SetCompletedColour(m_cellControllers[linkData.m_cellIds[0]].m_cellData.m_colour);
                    cellController.SetCompleted(false, null);
                    m_gridView.m_drawableGrid.FillCell(cellController.m_gridPosition, cellController.m_cellView.m_completedColour);
                    cellControllers.Add(cellController);
                }
                m_completedLinks.Add(cellControllers);
            }
            m_gridView.m_scrollRect.Enable(true, true);
            // A pan or pinch suspends cell touch for its duration, so the gesture is not read as a
            // drag.
            m_gridView.m_scrollRect.OnScrollBegin += ()=>{m_cellTouchEnabled = false;};
            m_gridView.m_scrollRect.OnScrollEnd += ()=>{m_cellTouchEnabled = true;};
            m_cellTouchEnabled = true;
        }

        public void BeginIntro()
        {
            // Turns the visibility test on and runs it once right away.
            m_visibilityTestEnabled = true;
            CellVisibilityTest();
            
        }

        public void BeginOutro()
        {
            // Stops visibility tests and plays every cell's exit animation.
            this.OnCanShowAd.SafeInvoke(false);
            m_visibilityTestEnabled = false;
            foreach(var cellController in m_cellControllers)
            {
                cellController.BeginExitAnimation();
            }
        }

        public void DisableCellTouch()
        {
            // A drag in progress is cancelled the same way as on touch-up, so no half-built chain
            // survives. Touch is then switched off either way.
            if(m_cellTouchEnabled && m_touchHeld)
            {
                foreach(var cell in m_selectedCells)
                {
                    cell.DeselectCell();
                }
                m_touchHeld = false;
                m_lastSelectedCell = null;
                m_selectedCells = null;
                m_firstSelectedCell = null;
                this.OnLinkLengthChanged.SafeInvoke(0);
                this.OnCanShowAd.SafeInvoke(true);
            }
            m_cellTouchEnabled = false;
            m_gridView.m_scrollRect.Enable(false, false);
        }

        public void EnableCellTouch()
        {
            m_cellTouchEnabled = true;
            m_gridView.m_scrollRect.Enable(true, true);
        }

        public void HighlightUnusedCells(bool enable)
        {
            // Applies to every cell, but only when the requested state differs from the current
            // one.
            if(m_cellsHighlighted != enable)
            {
                m_cellsHighlighted = enable;
                foreach(var cellController in m_cellControllers)
                {
                    cellController.HighlightCell(enable);
                }
            }
        }

        /// <summary>
        /// End cells are always tested. Path cells are tested only while the first cell's on-screen
        /// scale (cell scale times grid scale) exceeds 3. For example, cell scale 0.5 at grid zoom
        /// 8 gives 4, so path cells are tested, and dropping to zoom 4 gives 2, which hides them
        /// once. The check reads m_cellControllers[0], so the grid needs at least one cell.
        /// </summary>
        public void CellVisibilityTest()
        {
            if(m_visibilityTestEnabled == false)
            {
                return;
            }
            foreach(var cellController in m_cellEndControllers)
            {
                cellController.VisibilityTest();
            }

            if(m_cellControllers[0].m_cellView.transform.localScale.x * m_gridView.transform.localScale.x > 3)
            {
                m_pathControllersEnabled = true;
            }
            else
            {
                // Path cells are hidden only on the change from enabled to disabled, not on every
                // call.
                if(m_pathControllersEnabled == true)
                {
                    foreach(var cellController in m_cellPathControllers)
                    {
                        cellController.SetInvisible();
                    }
                }
                m_pathControllersEnabled = false;
            }
            if(m_pathControllersEnabled == true)
            {
                foreach(var cellController in m_cellPathControllers)
                {
                    cellController.VisibilityTest();
                }
            }
        }

        public void EnableHint(bool enabled)
        {
            // While set, touch-down requests a solution for the touched cell instead of starting a
            // chain.
            m_hintEnabled = enabled;
        }

        public void PlayPuzzleCompleteCeremony()
        {
            // Stops visibility tests so they no longer run on the cells during the ceremony.
            m_visibilityTestEnabled = false;
            foreach(var cellController in m_cellControllers)
            {
                cellController.PlayPuzzleCompleteCeremony();
            }
        }

        /// <summary>
        /// Dissolves every completed chain, restores the grid cells under them, then saves the now
        /// empty list.
        /// </summary>
        public void Reset()
        {
            foreach(var links in m_completedLinks)
            {
                foreach(var cellController in links)
                {
                    cellController.SetUnused();
                    m_gridView.m_drawableGrid.RestoreCell(cellController.m_gridPosition);
                }
            }
            m_completedLinks.Clear();
            OnRequestSave.Invoke(m_completedLinks);
        }

        /// <summary>
        /// For the solution matching the touched cell's path id, first dissolves any completed
        /// chains that share cells with it, then applies it as complete. m_solution holds one entry
        /// per path id, so at most one solution runs.
        /// </summary>
        public void OnHintRequested(CellController cellController)
        {
            foreach(var solution in m_solution)
            {
                if(solution.m_pathId == cellController.m_cellData.m_pathId)
                {
                    ResetCellsInSolution(solution);
                    RunSolution(solution);
                }
            }
        }

        /// <summary>
        /// The target chain length while dragging, or 0 when no chain is held.
        /// </summary>
        public int GetCurrentStartLinkLength()
        {
            if(m_firstSelectedCell != null)
            {
                return m_firstSelectedCell.m_cellData.m_numLinks;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Unloads the puzzle data, unsubscribes the handlers added in Initialise, and despawns
        /// each cell view through the factory.
        /// </summary>
        public void DestroyCells()
        {
            m_puzzleData.Unload();
            foreach(var cellController in m_cellControllers)
            {
                cellController.OnCellTouchDown -= OnCellTouchDown;
                cellController.OnCellTouchUp -= OnCellTouchUp;
                cellController.OnCellTouchEnter -= OnCellTouchEnter;
                cellController.m_cellView.Despawn();
                m_cellFactory.Despawn(cellController.m_cellView.gameObject);
            }
        }

        private void OnCellTouchDown(CellController cellController)
        {
            // More than one touch means a pinch, so cell input is ignored.
            if(m_cellTouchEnabled == false || Input.touchCount > 1)
            {
                return;
            }
            if(m_hintEnabled)
            {
                if(cellController.m_complete == false)
                {
                    OnRequestCellSolution.SafeInvoke(cellController);
                }
                return;
            }
            //If we're able to select the cell begin our link chain
            if (cellController.CanSelectCell())
            {
                // Starts a new chain holding only this cell, and stops scrolling from moving the
                // board while the drag is held.
                this.OnCanShowAd.SafeInvoke(false);
                cellController.SelectCell(true);

                m_touchHeld = true;
                m_selectedCells = new List<CellController>();
                m_selectedCells.Add(cellController);
                m_firstSelectedCell = m_lastSelectedCell = cellController;
                // With factor 0.3, a channel of 0.5 becomes (1 - 0.5) * 0.3 + 0.5 = 0.65.
                m_selectionColour = ChangeColorBrightness(cellController.m_cellData.m_colour, 0.3f);
                cellController.SetSelectedColour(m_selectionColour);
                this.OnLinkLengthChanged.SafeInvoke(m_selectedCells.Count);
                m_gridView.m_scrollRect.Enable(false, true);
                // A cell numbered 1 completes on touch-down, because the new chain already has
                // length 1.
                bool linkComplete = m_firstSelectedCell.m_cellData.m_numLinks == m_selectedCells.Count;
                if(linkComplete == true)
                {
                    m_firstSelectedCell.SetCompletedColour(m_firstSelectedCell.m_cellData.m_colour);
                    m_firstSelectedCell.SetSelectedImage(CellController.SelectedTileState.SelectedTileState_FirstTile, 0f);
                    m_firstSelectedCell.SetCompleted(true, () => 
                    {
                        this.OnCanShowAd.SafeInvoke(true);
                        m_gridView.m_drawableGrid.FillCell(cellController.m_gridPosition, cellController.m_cellView.m_completedColour);
                    });
                    // The selected list object is stored as the chain, so the fields are set to
                    // null below rather than clearing the list.
                    m_completedLinks.Add(m_selectedCells);
                    OnRequestSave.Invoke(m_completedLinks);
                    CheckForPuzzleComplete();
                    CheckSolutionAvailability();
                    m_touchHeld = false;
                    m_lastSelectedCell = null;
                    m_selectedCells = null;
                    m_firstSelectedCell = null;
                    this.OnLinkLengthChanged.SafeInvoke(0);
                    return;
                }
                // An unfinished one-cell chain shows the first-tile image.
                UpdateSelectedCellPath();
            }
        }

        //Called when the player mouse enters another cell
        private void OnCellTouchEnter(CellController cellController)
        {
            // Entering the cell the chain already ends on does nothing.
            if(m_cellTouchEnabled == false || Input.touchCount > 1)
            {
                return;
            }
            //if we're already holding a mouse down then continue
            if (m_touchHeld == true && m_lastSelectedCell != cellController)
            {
                //If we're revisiting one of our previous chosen cells, remove all the cells 
                //up until that point in the chosen cells list
                if (m_selectedCells.Contains(cellController))
                {
                    // Re-entering an earlier cell trims back to it. For example, chain [A,B,C,D]
                    // entering B gives index 2, deselects C and D, and leaves [A,B].
                    int index = m_selectedCells.IndexOf(cellController) + 1;
                    if (index < m_selectedCells.Count)
                    {
                        foreach(var cell in m_selectedCells.Skip(index))
                        {
                            cell.DeselectCell();
                        }
                        m_selectedCells.RemoveRange(index, m_selectedCells.Count - index);
                    }
                }
                //Otherwise if this cell is adjacent to our last chosen cell
                //then add it to our selected cells
                else if (CellIsAdjacent(m_lastSelectedCell, cellController) == true)
                {
                    cellController.SelectCell(false);
                    cellController.SetSelectedColour(m_selectionColour);
                    m_selectedCells.Add(cellController);
                }
                //If we've touched a cell this is not adjacent, try and find a path 
                //to it that does not cross any of our previous chosen cells
                else
                {
                    // FindPath adds the route's cells to m_selectedCells itself. Here only their
                    // selected look is set.
                    List<CellController> path = FindPath(m_lastSelectedCell, cellController);
                    foreach(var newPathCell in path)
                    {
                        newPathCell.SelectCell(false);
                        newPathCell.SetSelectedColour(m_selectionColour);
                    }
                }
                // The entered cell becomes the chain end in all three cases, even after trimming.
                m_lastSelectedCell = cellController;

                //Update the positioning and rotation of each cell to compensate for reverse directions
                UpdateSelectedCellPath();
                this.OnLinkLengthChanged.SafeInvoke(m_selectedCells.Count);

                //Is the link complete
                bool linkComplete = m_firstSelectedCell.m_cellData.m_numLinks == m_selectedCells.Count;
                // Completion also requires that the chain holds no already completed cell and at
                // most two numbered cells. For example, a first cell numbered 4 with a 4-cell
                // chain that passes through a third numbered cell fails.
                int numberedCells = 0;//Check that the chain holds no completed cell and no more than two numbered cells
                foreach(var selectedCell in m_selectedCells)
                {
                    if(selectedCell.m_complete == true)
                    {
                        linkComplete = false;
                    }
                    if(selectedCell.m_cellData.m_numLinks != 0)
                    {
                        numberedCells++;
                        if(numberedCells > 2)
                        {
                            linkComplete = false;
                        }
                    }
                }
                if(linkComplete == true)
                {
                    bool linked = false;
                    //We link in two ways, either we match the first cell with the last, 
                    //or if this is a one link, then the single cell is completed as is
                    if(m_firstSelectedCell.m_cellData.m_numLinks == 1)
                    {
                        m_firstSelectedCell.SetSelectedImage(CellController.SelectedTileState.SelectedTileState_FirstTile, 0f);
                        m_firstSelectedCell.SetCompletedColour(m_firstSelectedCell.m_cellData.m_colour);
                        // Copied into a local because m_firstSelectedCell is nulled below, before
                        // the completion callback may run.
                        var cell = m_firstSelectedCell;
                        cell.SetCompleted(true, () =>
                        {
                            this.OnCanShowAd.SafeInvoke(true);
                            m_gridView.m_drawableGrid.FillCell(cell.m_gridPosition, cell.m_cellView.m_completedColour);
                        });
                        m_completedLinks.Add(m_selectedCells);
                        linked = true;
                    }
                    else if(m_firstSelectedCell.m_cellData.m_numLinks == m_lastSelectedCell.m_cellData.m_numLinks &&
                       m_firstSelectedCell.m_cellData.m_colour == m_lastSelectedCell.m_cellData.m_colour)
                    {
                        // Both ends must share number and colour. Every cell in the chain then
                        // takes the first cell's colour and is painted when its own completion
                        // finishes.
                        foreach(var cell in m_selectedCells)
                        {
                            cell.SetCompletedColour(m_firstSelectedCell.m_cellData.m_colour);
                            cell.SetCompleted(true, () =>
                            {
                                this.OnCanShowAd.SafeInvoke(true);
                                m_gridView.m_drawableGrid.FillCell(cell.m_gridPosition, cell.m_cellView.m_completedColour);
                                });
                        }
                        m_completedLinks.Add(m_selectedCells);
                        linked = true;
                    }
                    if(linked == true)
                    {
                        // Turns the end cell's image to face back toward the previous cell: up is
                        // 90, down 270, left 180 and right 0. The exact comparisons with ±1 hold
                        // because neighbouring cells differ along one axis only, so the normalised
                        // vector is a unit axis.
                        float zAngle = 0;
                        Vector3 direction = (m_selectedCells[m_selectedCells.Count - 2].m_cellView.transform.localPosition - m_lastSelectedCell.m_cellView.transform.localPosition).normalized;
                        if(direction.y != 0)
                        {
                            if(direction.y == -1)
                            {
                                zAngle = 270;
                            }
                            else
                            {
                                zAngle = 90;
                            }
                        }
                        else
                        {
                            if(direction.x != 0 && direction.x == -1)
                            {
                                zAngle = 180;
                            }
                        }
                        m_lastSelectedCell.SetSelectedHighlightImage(CellController.SelectedTileState.SelectedTileState_FirstTileLinked, zAngle);

                        //Request a save after we've completed a chain
                        OnRequestSave.Invoke(m_completedLinks);
                        // With the chain stored, the drag state is cleared just as on touch-up.
                        CheckForPuzzleComplete();
                        CheckSolutionAvailability();
                        m_touchHeld = false;
                        m_lastSelectedCell = null;
                        m_selectedCells = null;
                        m_firstSelectedCell = null;
                        this.OnLinkLengthChanged.SafeInvoke(0);
                    }
                }
            }
        }

        /// <summary>
        /// Four-neighbour test: same column with rows one apart, or same row with columns one
        /// apart. Diagonal cells and the same cell return false.
        /// </summary>
        private bool CellIsAdjacent(CellController cellA, CellController cellB)
        {
            if((cellA.m_gridPosition.x == cellB.m_gridPosition.x && Mathf.Abs(cellA.m_gridPosition.y - cellB.m_gridPosition.y) == 1) ||
              (cellA.m_gridPosition.y == cellB.m_gridPosition.y && Mathf.Abs(cellA.m_gridPosition.x - cellB.m_gridPosition.x) == 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks an L-shaped route from A to B, first moving along the row until the columns match,
        /// then along the column. Each step's cell is added to m_selectedCells. If a step lands on
        /// an already selected cell, the selection is trimmed back to it and the returned path
        /// starts over empty, so only cells added after the last crossing are returned for styling.
        /// For example, A at (1,1) and B at (3,2) visits (2,1), (3,1), (3,2).
        /// </summary>
        private List<CellController> FindPath(CellController cellA, CellController cellB)
        {
            List<CellController> path = new List<CellController>();
            float horizontalDir = cellB.m_gridPosition.x - cellA.m_gridPosition.x;
            float verticalDir = cellB.m_gridPosition.y - cellA.m_gridPosition.y;
            // Clamping gives unit steps of -1, 0 or 1 on each axis.
            horizontalDir = Mathf.Clamp(horizontalDir, -1, 1);
            verticalDir = Mathf.Clamp(verticalDir, -1, 1);

            Vector2 currentPos = cellA.m_gridPosition;

            while(currentPos != cellB.m_gridPosition)
            {
                if((int)currentPos.x != (int)cellB.m_gridPosition.x)
                {
                    currentPos.x += horizontalDir;
                }
                else
                {
                    currentPos.y += verticalDir;
                }

                // Uses the same row-major index as Initialise.
                var pathCell = m_cellControllers[((int)currentPos.x + (int)currentPos.y * m_puzzleData.m_width)];

                //If the cell has already been selected, then trim the end
                //of the path to create a clean transition
                path.Add(pathCell);
                if(m_selectedCells.Contains(pathCell))
                {
                    int index = m_selectedCells.IndexOf(pathCell) + 1;
                    if (index < m_selectedCells.Count)
                    {
                        foreach(var cell in m_selectedCells.Skip(index))
                        {
                            cell.DeselectCell();
                        }
                        m_selectedCells.RemoveRange(index, m_selectedCells.Count - index);
                    }
                    path = new List<CellController>();
                }
                else
                {
                    m_selectedCells.Add(pathCell);
                }
            }
            return path;
        }

        /// <summary>
        /// Releasing during a drag cancels the unfinished chain: a finished chain has already been
        /// stored and has cleared m_touchHeld. A tap with no drag held asks the cell to undo, and a
        /// true result dissolves the completed chain that contains it.
        /// </summary>
        private void OnCellTouchUp(CellController cellController)
        {
            if(m_cellTouchEnabled == false || Input.touchCount > 1)
            {
                return;
            }
            
            if (m_touchHeld == true)
            {
                foreach(var cell in m_selectedCells)
                {
                    cell.DeselectCell();
                }
                // Completion and hint availability are rechecked even after a cancelled drag.
                CheckForPuzzleComplete();
                CheckSolutionAvailability();
                m_touchHeld = false;
                m_lastSelectedCell = null;
                m_selectedCells = null;
                m_firstSelectedCell = null;
                this.OnLinkLengthChanged.SafeInvoke(0);
                this.OnCanShowAd.SafeInvoke(true);
            }
            else
            {
                cellController.Undo((bool shouldUndo) =>
                {
                    if(shouldUndo == true)
                    {
                        foreach(var links in m_completedLinks)
                        {
                            if(links.Contains(cellController))
                            {
                                foreach(var cell in links)
                                {
                                    cell.SetUnused();
                                    m_gridView.m_drawableGrid.RestoreCell(cell.m_gridPosition);
                                }
                                // The chain is removed during the foreach, and the break that
                                // follows stops the enumerator from advancing over the changed
                                // list.
                                m_completedLinks.Remove(links);
                                break;
                            }
                        }
                        CheckSolutionAvailability();
                        OnRequestSave.Invoke(m_completedLinks);
                    }
                });
            }
            // Scrolling is always re-enabled on release, whichever branch ran.
            m_gridView.m_scrollRect.Enable(true, true);
        }

        /// <summary>
        /// Check the state of the grid for a completed puzzle
        /// </summary>
        private void CheckForPuzzleComplete()
        {
            // Only numbered cells are checked. The puzzle counts as complete as soon as every one
            // of them reports complete.
            foreach(var cell in m_cellEndControllers)
            {
                if(cell.m_complete == false)
                {
                    return;
                }
            }
            m_puzzleComplete = true;
            // Touch is turned off at once, so no input can land during the one-second DOTween
            // delay before OnPuzzleComplete is raised.
            m_cellTouchEnabled = false;
            m_gridView.m_scrollRect.Enable(false, true);
            var seq = DOTween.Sequence();
            seq.AppendInterval(1f);
            seq.AppendCallback(()=>
            {
                OnPuzzleComplete.SafeInvoke();
            });
        }

        /// <summary>
        /// A negative factor darkens by scaling toward black, so -0.25 keeps 75% of each channel. A
        /// positive factor moves each channel toward white by that fraction of the remaining
        /// distance. The result is built from three channels, so alpha comes back as 1.
        /// </summary>
        private Color ChangeColorBrightness(Color color, float correctionFactor){
            float red         = (color.r * 255);
            float green       = (color.g * 255);
            float blue        = (color.b * 255);
    
            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red   = (255 - red) * correctionFactor   + red;
                green = (255 - green) * correctionFactor + green;
                blue  = (255 - blue) * correctionFactor  + blue;
            }
            return new Color(red/255, green/255, blue/255);
        }

        /// <summary>
        /// Collects the solutions whose path is not yet fully completed and returns a random one
        /// picked by List.GetRandom, or null when none is left.
        /// </summary>
        private SolutionData GetAvailableSolution()
        {
            List<SolutionData> solutions = new List<SolutionData>();
            foreach(var solutionData in m_solution)
            {
                if(VerifyCellPath(solutionData) == false)
                {
                    solutions.Add(solutionData);
                }
            }
            if(solutions.Count == 0)
            {
                return null;
            }
            return List.GetRandom(solutions);
        }

        /// <summary>
        /// Linear scan for an existing solution with this path id, used to keep one solution per
        /// path.
        /// </summary>
        private bool SolutionForPath(int pathId)
        {
            foreach(var solutionData in m_solution)
            {
                if(solutionData.m_pathId == pathId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Marks every solution cell complete in the start cell's colour, stores the solution's own
        /// cell list as a completed chain, saves, and reruns both checks. It then spawns the text
        /// effect at the centre of the ceremony holder.
        /// </summary>
        private void RunSolution(SolutionData solution)
        {
            foreach(var cell in solution.m_cells)
            {
                cell.SetCompletedColour(solution.m_startCell.m_cellData.m_colour);
                cell.SetCompleted(true, () => 
                {
                    m_gridView.m_drawableGrid.FillCell(cell.m_gridPosition, cell.m_cellView.m_completedColour);
                });
            }
            m_completedLinks.Add(solution.m_cells);
            OnRequestSave.Invoke(m_completedLinks);
            CheckForPuzzleComplete();
            CheckSolutionAvailability();

            //Spawn a text effect on a hint use
            var effect = ResourceUtils.LoadAndInstantiateGameObject(k_linkTextPrefab);
            effect.transform.SetParent(m_gridView.m_ceremonyHolder.transform);
            effect.transform.localPosition = Vector2.zero;
        }

        /// <summary>
        /// Reports true while at least one solution path is still unfinished.
        /// </summary>
        private void CheckSolutionAvailability()
        {
            if(GetAvailableSolution() == null)
            {
                OnSolutionAvailableChange.Invoke(false);
            }
            else
            {
                OnSolutionAvailableChange.Invoke(true);
            }
        }

        /// <summary>
        /// Dissolves at most one chain, the first that contains the cell, and restores its grid
        /// cells. The break follows the removal, so the loop never advances over the changed list.
        /// </summary>
        private void DestroyLinkedCellsContainingCell(CellController cell)
        {
            foreach(var links in m_completedLinks)
            {
                if(links.Contains(cell))
                {
                    foreach(var linkedCell in links)
                    {
                        linkedCell.SetUnused();
                        m_gridView.m_drawableGrid.RestoreCell(linkedCell.m_gridPosition);
                    }
                    m_completedLinks.Remove(links);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs once per solution cell, so every chain that overlaps the solution is dissolved
        /// before RunSolution applies it.
        /// </summary>
        private void ResetCellsInSolution(SolutionData solution)
        {
            foreach(var cellController in solution.m_cells)
            {
                DestroyLinkedCellsContainingCell(cellController);
            }
        }

        /// <summary>
        /// Returns true only when the completed chain holding the start cell also contains every
        /// solution cell; extra cells in that chain do not matter. Returns false when the start
        /// cell is in no chain.
        /// </summary>
        private bool VerifyCellPath(SolutionData solution)
        {
            foreach(var links in m_completedLinks)
            {
                if(links.Contains(solution.m_startCell))
                {
                    foreach(var cell in solution.m_cells)
                    {
                        if(links.Contains(cell) == false)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        //Loop through the list of chosen cells and determine the cell images
        private void UpdateSelectedCellPath()
        {
            // A one-cell chain only shows the first-tile image.
            if(m_selectedCells.Count == 1)
            {
                m_firstSelectedCell.SetSelectedImage(CellController.SelectedTileState.SelectedTileState_FirstTile, 0f);
                return;
            }
            // The first cell faces the next cell, the last cell gets a half-link facing onward
            // from the previous cell, and middle cells get straight or corner pieces.
            for(int i = 0; i < m_selectedCells.Count; i++)
            {
                if(i == 0)
                {
                    float zAngle = 0;
                    Vector3 direction = (m_selectedCells[i + 1].m_cellView.transform.localPosition - m_selectedCells[i].m_cellView.transform.localPosition).normalized;
                    if(direction.y != 0)
                    {
                        if(direction.y == -1)
                        {
                            zAngle = 270;
                        }
                        else
                        {
                            zAngle = 90;
                        }
                    }
                    else
                    {
                        if(direction.x != 0 && direction.x == -1)
                        {
                            zAngle = 180;
                        }
                    }
                    m_firstSelectedCell.SetSelectedImage(CellController.SelectedTileState.SelectedTileState_FirstTileLinked, zAngle);
                }
                //Otherwise, else if we're at the end of our chosen cells set the appropriate image
                else if(i == m_selectedCells.Count - 1)
                {
                    float zAngle = 0;
                    Vector3 direction = (m_selectedCells[i].m_cellView.transform.localPosition - m_selectedCells[i - 1].m_cellView.transform.localPosition).normalized;
                    if(direction.y != 0)
                    {
                        if(direction.y == -1)
                        {
                            zAngle = 270;
                        }
                        else
                        {
                            zAngle = 90;
                        }
                    }
                    else
                    {
                        if(direction.x != 0 && direction.x == -1)
                        {
                            zAngle = 180;
                        }
                    }
                    m_selectedCells[i].SetSelectedImage(CellController.SelectedTileState.SelectedTileState_CrossLinkHalf, zAngle);
                }
                //Otherwise we're in the middle of our chain, so work out the appropriate arc or straight image
                else
                {
                    float zAngle = 0;
                    Vector3 dirA = (m_selectedCells[i + 1].m_cellView.transform.localPosition - m_selectedCells[i].m_cellView.transform.localPosition).normalized;
                    Vector3 dirB = (m_selectedCells[i].m_cellView.transform.localPosition - m_selectedCells[i - 1].m_cellView.transform.localPosition).normalized;
                    // The incoming and outgoing directions differ, so the cell is a corner; dirBak
                    // and dirFwd repeat dirB and dirA. For example, arriving moving right
                    // (dirBak.x = 1) and leaving downward (dirFwd.y = -1) gives 90. A right-angle
                    // turn matches only one of the four tests.
                    if(dirA != dirB)
                    {
                        Vector3 dirBak = (m_selectedCells[i].m_cellView.transform.localPosition - m_selectedCells[i - 1].m_cellView.transform.localPosition).normalized;
                        Vector3 dirFwd = (m_selectedCells[i + 1].m_cellView.transform.localPosition - m_selectedCells[i].m_cellView.transform.localPosition).normalized;
                        if((dirBak.x == 1 && dirFwd.y == -1) ||
                           (dirBak.y == 1 && dirFwd.x == -1))
                        {
                            zAngle = 90;
                        }
                        if((dirBak.x == -1 && dirFwd.y == -1) ||
                           (dirBak.y == 1 && dirFwd.x == 1))
                        {
                            zAngle = 180;
                        }
                        if((dirBak.x == 1 && dirFwd.y == 1) ||
                           (dirBak.y == -1 && dirFwd.x == -1))
                        {
                            zAngle = 0;
                        }
                        if((dirBak.x == -1 && dirFwd.y == 1) ||
                           (dirBak.y == -1 && dirFwd.x == 1))
                        {
                            zAngle = 270;
                        }
                        m_selectedCells[i].SetSelectedImage(CellController.SelectedTileState.SelectedTileState_CornerLink, zAngle);
                    }
                    else
                    {
                        // Straight middle pieces map vertical moves the other way round from the
                        // end pieces: down is 90 and up is 270. Left is 180 and right is 0.
                        if(dirA.y != 0)
                        {
                            if(dirA.y == -1)
                            {
                                zAngle = 90;
                            }
                            else
                            {
                                zAngle = 270;
                            }
                        }
                        else
                        {
                            if(dirA.x != 0 && dirA.x == -1)
                            {
                                 zAngle = 180;
                            }
                        }
                        m_selectedCells[i].SetSelectedImage(CellController.SelectedTileState.SelectedTileState_CrossLink, zAngle);
                    }
                }
            }
        }
    }
}

/*
 * Runs one slot-machine reel. Each step DOTween slides the movable container down one cell. OnStep
 * then drops the symbol at deathRow, shifts every map entry down a row and spawns a new symbol at
 * birthRow. symbolMap and symbolSectionMap track, for each row from deathRow to topRow, the Symbol
 * covering it and which section of a multi-row symbol that row is. Stop places the result at
 * birthRow and counts down until it reaches row 0; Snap covers the remaining distance in one
 * tween. Every random name drawn is enqueued to recordToSave, and a replay dequeues those names
 * from recordToPlay and re-issues Stop and Snap at the recorded step indices. With a ReelLocker
 * set, stepping and result placement wait until every reel of that locker reaches the same point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DarkTonic.MasterAudio;
using LitJson;
using MyExtension;
using UnityEngine.Events;

public class Reel : MonoBehaviour {
  public UnityEvent onSpinFinished;
  public UnityEvent onceSpinFinished;
  public int index;
  /// <summary>
  /// Extra rows added to topRow in Initialize.
  /// </summary>
  public int dropRows = 0;

  public SymbolPool symbolPool;
  public Transform movable;
  public Transform floating;
  public bool debugging;
  public ReelLocker locker;
  public List<SymbolWeight> symbolWeightSetup;
  public List<SymbolBlockSizeRange> symbolBlockSizeSetup;
  public List<string> result;

  // accessor
  private int deathRow;
  /// <summary>
  /// Row where each step spawns a symbol and where the result list starts once stopping.
  /// </summary>
  private int birthRow;
  private int topRow;
  /// <summary>
  /// First row above the visible area that is not the continuation of a lower multi-row symbol; set
  /// by GetBufferRow before the result replaces everything from here to topRow.
  /// </summary>
  private int bufferRow;

  private float cellHeight;
  private float stepTime;
  private int maxSymbolLength;
  /// <summary>
  /// Row to the Symbol covering it, or null; keys cover deathRow to topRow after ResetMap.
  /// </summary>
  private Dictionary<int, Symbol> symbolMap;
  /// <summary>
  /// Row to the section index of the covering symbol: 0 for its first row, 1 for the next, and so
  /// on.
  /// </summary>
  private Dictionary<int, int> symbolSectionMap;
  private List<CellEffect> cellEffects = new List<CellEffect>();

  public int visibleRows = 3;

  // state
  private int blockSize;
  /// <summary>
  /// Name reused for blockSize further births so the same symbol repeats in a run.
  /// </summary>
  private string bornSymbolName;
  private bool stopping;
  private bool snapping;
  private bool resultGenerated;
  private bool spinning;
  /// <summary>
  /// Steps left before the result lands on row 0; -1 until a result has been generated.
  /// </summary>
  private int remainingSteps = -1;
  public bool halfGridMore;

  // 重播 record 從這裡帶給 reel -- from CslotPlayer
  public bool _isReplay = false;
  [HideInInspector] public ReelingRecord recordToPlay;
  [HideInInspector] public ReelingRecord recordToSave = new ReelingRecord();

  /// <summary>
  /// Steps completed in the current spin; stored as stoppedAt or snappedAt so a replay can re-issue
  /// Stop or Snap at the same step.
  /// </summary>
  private int _stepIndex = 0;

  /** public APIs **/

  // for tutor
  public void SetSymbolWeights(Dictionary<string, int> weights) {
    List<SymbolWeight> list = new List<SymbolWeight>();
    foreach (KeyValuePair<string, int> pair in weights) {
      SymbolWeight sw = new SymbolWeight();
      sw.name = pair.Key;
      sw.weight = pair.Value;
      list.Add(sw);
    }
    this.symbolWeightSetup = list;
  }

  // for general
  public void SetSymbolWeights(List<SymbolWeight> setup) {
    symbolWeightSetup = setup;
  }

  public void SetSymbolBlockSize(List<SymbolBlockSizeRange> sizeSetup) {
    symbolBlockSizeSetup = sizeSetup;
  }

  public void Replay(string jsonText) {
    Replay(ReelingRecord.FromJson(jsonText));
  }

  public void Replay(ReelingRecord record) {
    // set up
    this.recordToPlay = record;
    this._isReplay = true;

    // reset reel
    Clear();
    RenderInitial(recordToPlay.initial);

    // play
    Spin();
  }

  public void Spin() {
    if (spinning) {
      return;
    }

    // setup record of spin
    this.recordToSave.Reset(GetInitialData());

    // state
    spinning = true;
    stopping = false;
    resultGenerated = false;
    snapping = false;
    // In replay the result comes from the record; otherwise it stays null until SetResult, and
    // AddResult then places nothing.
    result = _isReplay ? recordToPlay.result : null;

    // value
    _stepIndex = 0;
  
    Move();
    // A Stop or Snap recorded before the first step is re-issued here.
    ReplayStopAndSnap();
  }

  public void SetResult(List<string> result) {
    this.result = result;
    // Kept in the record too, so a replay can place the same result.
    this.recordToSave.result = result;
  }

  public void SetResult(JsonData resultData) {
    SetResult(resultData.ToStringList());
  }

  public void Stop() {
    if (spinning) {
      stopping = true;
      recordToSave.stoppedAt = _stepIndex;
    }
  }

  public void Snap() {
    if (spinning) {
      snapping = true;
      recordToSave.snappedAt = _stepIndex;
    }
  }

  /// <summary>
  /// CellHeight is cellHeight * scale, so the local distance cellHeight * 100 equals one CellHeight
  /// in world space (scale is lossyScale.y / 0.01). OnStep then calls DoStepWork, which calls Move
  /// again, keeping the reel spinning.
  /// </summary>
  public void Move() {
    if (snapping) {
      SnapMove();
    } else {
      float y = - CellHeight * 100 / scale;
      movable.DOLocalMoveY(y, stepTime)
        .SetRelative()
        .SetEase(Ease.Linear)
        .OnComplete(OnStep);
    }
  }

  /// <summary>
  /// Moves the whole remaining distance at once. When no result exists yet, it is generated at
  /// birthRow, and birthRow steps bring it down to row 0.
  /// </summary>
  private void SnapMove() {
    if (!resultGenerated) {
      GenerateResult();
      remainingSteps = this.birthRow;
    }

    if (Debug.isDebugBuild)
      Debug.Log("=== snap move ===");

    float offset = -(this.CellHeight) * remainingSteps;
    int steps = this.remainingSteps;
    movable.DOMoveY(offset, 0.2f)
      .SetRelative()
      .SetEase(Ease.Linear)
      .OnComplete(() => {

      // update reel
      RenderFinalMove();
      // Marks the countdown finished so DoStepWork cannot reach RenderFinalMove a second time.
      remainingSteps = 0;

      // clear exposed cells
      List<Symbol> exposedSymbols = GetSymbols(deathRow, deathRow + steps);
      foreach (Symbol symbol in exposedSymbols) {
        DestroySymbol(symbol);
      }

      // update reference of existing symbols
      UpdateReference(steps);

      // generate new cells
      for (int row = birthRow - steps; row <= birthRow; row++) {
        BornRandomSymbol(row);
      }
    });
  }

  /// <summary>
  /// Called after each one-cell tween. The symbol leaving at deathRow is returned to the pool and
  /// every reference shifts down one row before new symbols are placed.
  /// </summary>
  private void OnStep() {
    DestroySymbol(this.deathRow);
    UpdateReference();

    if (locker == null) {
      DoStepWork();
    } else {
      locker.SyncReference("on_step", index, DoStepWork);
    }
  }

  /// <summary>
  /// Registers a one-shot callback. When the event fires, all listeners are removed and the
  /// callback runs after 0.3 seconds.
  /// </summary>
  public void OnceSpinFinished(Action callback) {
    onceSpinFinished.AddListener(delegate() {
      onceSpinFinished.RemoveAllListeners();
      Helper.Delay(0.3f, callback);
    });
  }

  public void RenderInitial(JsonData reelData) {
    RenderInitial(reelData.ToStringList());
  }

  /// <summary>
  /// In replay only the given rows are placed, or recordToSave.initial when null is passed. A
  /// normal spin also fills rows -1 down to deathRow with placeholders and rows visibleRows to
  /// birthRow with random symbols.
  /// </summary>
  public void RenderInitial(List<string> symbols) {
    if (_isReplay) {
      if (symbols == null) {
        // 目前 KenoReel 這邊必須傳 null, 不然 Slot Game 會找不到 csv
        for (int row = 0; row < recordToSave.initial.Count; row++) {
          TryPlaceSymbol(row, recordToSave.initial[row]);
        }
      } else {
        for (int row = 0; row < symbols.Count; row++) {
          TryPlaceSymbol(row, symbols[row]);
        }
      }
    } else {
      for (int row = 0; row < symbols.Count; row++) {
        TryPlaceSymbol(row, symbols[row]);
      }
      // These draws also go into the record, so a replay only works if names are drawn in the same
      // order.
      for (int row = -1; row >= deathRow; row--) {
        TryPlaceSymbol(row, GenerateRanomPlacehoaderName(), false);
      }
      for (int row = visibleRows; row <= birthRow; row++) {
        TryPlaceSymbol(row, GenerateRandomSymbolName(row));
      }
    }
  }
  /*
   * internals
   */

  private string GenerateRanomPlacehoaderName() {
    string symbolName;
    if (_isReplay) {
      symbolName = GetReplayRandom();
    } else {
      symbolName = symbolPool.FindPlaceholderName(ExcludeSymbols);                           // info: halfspot, excludeSymbols(未輸出籌碼)
    }
    recordToSave.EnqueueToRandom(symbolName);
    return symbolName;
  }

  /// <summary>
  /// Draws a weighted random name. If that symbol's area starting at firstRow is not free, it falls
  /// back to a placeholder that avoids zero-weight symbols.
  /// </summary>
  private string GenerateRandomSymbolName(int firstRow) {
    string symbolName;
    if (_isReplay) {
      symbolName = GetReplayRandom();
    } else {
      symbolName = this.symbolPool.GetRandomName(symbolWeightSetup);                       // weight, excludeSymbols
      if (!SlotsHelper.AreaAvailable(this, firstRow, symbolName))
        symbolName = symbolPool.FindPlaceholderName(ExcludeSymbols);                         // info: fullspot, reject game
    }

    recordToSave.EnqueueToRandom(symbolName);
    return symbolName;
  }

  /// <summary>
  /// Names are consumed in the order they were enqueued. Any extra or missing draw during a replay
  /// shifts every later symbol.
  /// </summary>
  private string GetReplayRandom() {
    string result = recordToPlay.DequeueFromRandom();
    Debug.Log("replay random: " + result);
    return result;
  }

  /// <summary>
  /// The symbol is born before the stop check, so on the step that notices stopping,
  /// GenerateResult's CleanBuffer removes it again. Example: with birthRow 4, remainingSteps goes
  /// 5→4 on that step. Four more steps reach 0, by which time the result placed at row 4 sits on
  /// row 0, and no further Move is started.
  /// </summary>
  private void DoStepWork() { 
    this._stepIndex++;

    BornRandomSymbol(birthRow);

    if (stopping) {
      if (!resultGenerated) {
        GenerateResult();
        remainingSteps = this.birthRow + 1;
      }
      remainingSteps--;
      if (remainingSteps == 0) {
        RenderFinalMove();
        return;
      }
    }

    // In debugging mode the reel does not continue on its own; StartMove advances it one step.
    if (!debugging) 
      Move();

    // Runs after Move, so a Stop or Snap recorded at this step index affects the steps that
    // follow.
    ReplayStopAndSnap();
  }

  private void ReplayStopAndSnap() {
    if (_isReplay) {
      if (_stepIndex == recordToPlay.stoppedAt) {
        Stop();
      }
      if (_stepIndex == recordToPlay.snappedAt) {
        Snap();
      }
    }
  }

  /// <summary>
  /// bufferRow must be computed before CleanBuffer empties bufferRow to topRow. resultGenerated is
  /// set at once even when the locker defers placement until all reels arrive, so later steps do
  /// not generate again.
  /// </summary>
  private void GenerateResult() {
    GetBufferRow();
    CleanBuffer();

    Action resultAction = delegate() { 
      AddResult();
      AddPlaceHolder();
    };

    if (locker == null) {
      resultAction();
    } else {
      locker.SyncReference("on_generate_result", index, resultAction);
    }

    resultGenerated = true;
  }

  /// <summary>
  /// Height of one row in world units.
  /// </summary>
  private float CellHeight {
    get {
      return symbolPool.cellHeight * scale;
    }
  }

  /// <summary>
  /// Bounces down by downOffset cells, then up half a cell: the net move is 0 normally and half a
  /// cell down with halfGridMore. spinning clears only when the bounce ends, so Spin is ignored
  /// until then.
  /// </summary>
  private void RenderFinalMove() {
    // 向上跳動補償位置誤差
    float offset = 0.5f;

    // 向下跳動補償位置誤差
    // 2021/03/12 for 修正 60% 轉速滾輪表演異常
    float downOffset = halfGridMore ? 1 : 0.5f;

    // 位置補償動畫
    // 先下再上

    // 向下彈動
    Tween stepDown = movable.DOMoveY(-CellHeight * downOffset, 0.2f)
      .SetRelative();

    // 向上彈動
    Tween stepUp = movable.DOMoveY(+CellHeight * offset, 0.2f)
      .SetRelative();

    // 向上-向下 
    Sequence animation = DOTween.Sequence()
      .Append(stepDown)
      .Append(stepUp)
      .OnComplete(delegate() {
        MasterAudio.FireCustomEvent("reel_stop", Vector3.zero);
        onSpinFinished.Invoke();
        onceSpinFinished.Invoke();
        spinning = false;
      })
      .Play();
  }

  /// <summary>
  /// Returns null for an empty row; rows outside deathRow to topRow throw, because the dictionary
  /// indexer has no such key.
  /// </summary>
  public Symbol GetSymbol(int row) {
    return symbolMap[row];
  }

  private void Awake() {
    Initialize();
  }

  /// <summary>
  /// Example: visibleRows 3, maxSymbolLength 2, dropRows 0 gives deathRow -3, birthRow 6, topRow
  /// 11.
  /// </summary>
  private void Initialize() {
    stepTime = symbolPool.StepTime;
    maxSymbolLength = symbolPool.maxSymbolLength;

    // 最左邊一個空白格
    deathRow = 0 - maxSymbolLength - 1;
    // 可見格 + 0.5 可能存在的剩餘格 + 0.5 中獎格
    birthRow = this.visibleRows + 2 * (maxSymbolLength - 1) + 1;
    // 彈跳格數 + 出生格數
    topRow = birthRow + this.visibleRows + dropRows + maxSymbolLength;

    symbolMap = new Dictionary<int, Symbol>();
    symbolSectionMap = new Dictionary<int, int>();
    // Creates every key from deathRow to topRow, so indexer reads in that range do not throw.
    ResetMap();

    // Needs CellHeight, so symbolPool and the transform scale must be ready in Awake.
    SetupCellEffects();
  }

  /// <summary>
  /// A lossyScale.y of 0.01 gives 1, and 0.02 gives 2.
  /// </summary>
  private float scale {
    get {
      return this.transform.lossyScale.y / 0.01f;
    }
  }

  /// <summary>
  /// Walks up from row 0 and stops at the first empty row. Rows after a symbol's first row are
  /// written as name_section, the form RenderInitial receives in a replay.
  /// </summary>
  public List<string> GetInitialData() {
    List<string> initialData = new List<string>();
    for (int row = 0; row <= this.topRow; row++) {
      if (symbolMap[row] == null) 
        break;
      if (symbolSectionMap[row] == 0) {
        initialData.Add(symbolMap[row].name);
      } else {
        initialData.Add(symbolMap[row].name + "_" + symbolSectionMap[row]);
      }
    }
    return initialData;
  }

  public void DebugMap() {
    string str = string.Empty + index + ": ";
    for (int row = deathRow; row <= topRow; row++) {
      if (symbolMap[row] == null) {
        str = str + "[" + row + ":_]";
      } else {
        if (symbolSectionMap[row] == 0) {
          str = str + "[" + row + ":" + symbolMap[row].name + "]";
        } else {
          str = str + "[" + row + ":" + symbolMap[row].name + "_" + symbolSectionMap[row] + "]";
        }
      }
    }
    print(str);

    str = string.Empty + index + ": ";
    for (int row = deathRow; row <= topRow; row++) {
      str = str + "[" + row + ":" + symbolSectionMap[row] + "]";
    }
    print(str);
  }

  private void DebugSymbols() {
    string str = string.Empty;
    List<Symbol> symbols = GetSymbols(deathRow, topRow);
    foreach (Symbol symbol in symbols) {
      str = str + "[" + symbol.name + "]";
    }
    print(str);
  }

  /// <summary>
  /// Picks the section name from the section already mapped at row. The copy is parented to
  /// floating and does not enter the map, so stepping never moves or destroys it.
  /// </summary>
  public Symbol PlaceFloatingSymbol(int row, string name) {
    int sectionIndex = symbolSectionMap[row];

    if (sectionIndex != 0) {
      name = name + "_" + sectionIndex;
    }

    int firstRow = SlotsHelper.GetFirstRow(row, name);
    GameObject symbolGO = CreateSymbolWithPosition(name, firstRow, false);

    symbolGO.GetComponent<Symbol>().SetFloatingBgActive(true);
    InsertToFloating(symbolGO);
    return symbolGO.GetComponent<Symbol>();
  }

  /// <summary>
  /// Skipped without notice when any row of the symbol's area is taken. With append the object
  /// becomes the first child of movable.
  /// </summary>
  public void TryPlaceSymbol(int row, string name, bool append = true) {
    int firstRow = SlotsHelper.GetFirstRow(row, name);
    if (SlotsHelper.AreaAvailable(this, firstRow, name)) {
      GameObject symbolGO = CreateSymbolWithPosition(name, firstRow);
      InsertToMovable(symbolGO, append);        
    }
  }

  /// <summary>
  /// Rows missing from the map count as free.
  /// </summary>
  public bool CellAvailable(int row) {
    return (!symbolMap.ContainsKey(row)) || (symbolMap[row] == null);
  }

  public bool AreaAvailable(int firstRow, int rowSpan) {
    for (int row = firstRow; row < firstRow + rowSpan; row++) {
      if (!CellAvailable(row)) return false;
    }
    return true;
  }

  /// <summary>
  /// Writes the symbol into each row of its rowSpan, with section indices 0, 1, 2… from firstRow.
  /// </summary>
  public void OccupyArea(int firstRow, Symbol symbol) {
    SymbolArea area = symbolPool.GetSymbolArea(symbol.name);
    for (int i = 0; i < area.rowSpan; i++) {
      int row = firstRow + i;
      OccupyCell(row, symbol, i);
    }
  }

  public void OccupyCell(int row, Symbol symbol, int sectionIndex = 0) {
    symbolMap[row] = symbol;
    symbolSectionMap[row] = sectionIndex;
  }

  private void InsertToFloating(GameObject symbolGO) {
    symbolGO.transform.SetParent(floating);
  }

  private void InsertToMovable(GameObject symbolGO, bool append = true) {
    symbolGO.transform.SetParent(movable);
    if (append)
      symbolGO.transform.SetAsFirstSibling();
  }

  // 中獎特效
  public void SetupCellEffects() {
    if (symbolPool.winningFramePrefab == null) {
      return;
    }

    if (floating == null) {
      return;
    }

    cellEffects = new List<CellEffect>();

    // 一轉軸有幾個可見圖示
    for (int i = 0; i < visibleRows; i++) {

      // 產生一個 cell effect
      GameObject go = GameObject.Instantiate(symbolPool.winningFramePrefab);

      // 依序設定在 cell 上
      go.transform.position = this.transform.position + new Vector3(0, (i + 0.5f) * CellHeight, 0);

      // bug 修正: scale 跑掉的問題
      // 紀錄掛在 floating 之前的 transform.localScale
      Vector3 archive = go.transform.localScale;

      // insert 到 floating
      go.transform.SetParent(floating);

      // 修正 transform.localScale 跑掉的(0.01,0.01,0.01)的問題
      go.transform.localScale = archive;

      // 存下來
      cellEffects.Add(go.GetComponent<CellEffect>());
    }
  }

  public void RenderWinningFrame(int row) {
    RenderCellEffect(row, "frame");
  }

  public void RenderCellEffect(int row, string name, float duration = 9999f) {
    if (row < cellEffects.Count && row >= 0) {
      cellEffects[row].Render(name, duration);
    } else {
      Debug.LogWarning("---");
      Debug.LogWarning("row: " + row);
      Debug.LogWarning("this.cellEffects: " + cellEffects.Count);
    }
  }

  /// <summary>
  /// Row 0 sits at the reel's own position, and each row adds one CellHeight upward.
  /// </summary>
  private GameObject CreateSymbolWithPosition(string name, int firstRow, bool updateMap = true) {
    GameObject symbolGO = symbolPool.GetSymbolObject(name);
    symbolGO.transform.localScale = new Vector3(1, 1, 1);
    symbolGO.transform.position = this.transform.position + 
      new Vector3(0.0f, firstRow * (symbolPool.cellHeight * scale), 0.0f);
    Symbol symbol = symbolGO.GetComponent<Symbol>();
    if (updateMap) {
      SlotsHelper.OccupyArea(this, firstRow, symbol);
    }
    symbol.FirstRow = firstRow;
    symbol.FirstCol = index;

    return symbolGO;
  }

  private void DestroySymbol(int firstRow) {
    DestroySymbol(symbolMap[firstRow]);
  }

  /// <summary>
  /// Clears every row the symbol spans. FirstCol 999 matches no reel index, so
  /// UpdateSymbolReference will not move this pooled object's FirstRow again.
  /// </summary>
  private void DestroySymbol(Symbol symbol) {
    if (symbol != null) {
      for (int i = 0; i < symbol.length; i++) {
        symbolMap[symbol.FirstRow + i] = null;
        symbolSectionMap[symbol.FirstRow + i] = 0;
      }
      symbol.FirstCol = 999;
      symbolPool.RetakeSymbol(symbol);
    }
  }

  public List<Symbol> GetSymbols(int firstRow, int lastRow) {
    List<int> rows = new List<int>();
    for (int r = firstRow; r <= lastRow; r++) {
      rows.Add(r);
    }
    return GetSymbols(rows);
  }

  // 獲得製定 row 的所有圖示, 不重複
  public List<Symbol> GetSymbols(List<int> rows) {
    List<Symbol> symbols = new List<Symbol>();
    foreach (int row in rows) {
      Symbol symbol = symbolMap[row];
      if (symbol != null && !symbols.Contains(symbol))
        symbols.Add(symbol);
    }
    return symbols;
  }

  private void ResetMap(int startRow, int endRow) {
    for (int i = startRow; i <= endRow; i++) {
      symbolMap[i] = null;
      symbolSectionMap[i] = 0;
    }
  }

  // 重置地圖
  private void ResetMap() {
    ResetMap(deathRow, topRow);
  }

  /// <summary>
  /// Collects the distinct symbols first, then empties the map, so re-registering a shifted symbol
  /// cannot be overwritten by its old rows.
  /// </summary>
  private void UpdateReference(int offset = 1) {
    List<Symbol> symbols = GetSymbols(deathRow, topRow);
    ResetMap();
    foreach (Symbol symbol in symbols) {
      UpdateSymbolReference(symbol, -offset);
    }
  }

  /// <summary>
  /// Only the reel whose index equals FirstCol moves FirstRow. Another reel sharing a multi-column
  /// symbol re-registers it at the FirstRow already stored. Rows outside deathRow to topRow are
  /// dropped from the map.
  /// </summary>
  private void UpdateSymbolReference(Symbol symbol, int offset) {
    if (symbol.FirstCol == index) {
      symbol.FirstRow = symbol.FirstRow + offset;
    }

    for (int i = 0; i < symbol.length; i++) {
      int row = symbol.FirstRow + i;
      if (row < deathRow || row > topRow) continue;
      symbolMap[row] = symbol;
      symbolSectionMap[row] = i;
    }
  }

  private bool NoSpaceForSymbol(int row, string symbolName) {
    int n = symbolPool.GetSymbolLength(symbolName);
    for (int i = 0; i < n; i++) {
      if (symbolMap[row + i] != null)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Symbols without a setup get min 1 and max 2.
  /// </summary>
  private SymbolBlockSizeRange GetBlockSize(string symbolName) {
    foreach (SymbolBlockSizeRange setup in symbolBlockSizeSetup) {
      if (setup.name.Equals(symbolName)) {
        return setup;
      }
    }
    return new SymbolBlockSizeRange { min = 1, max = 2 };
  }

  private void BornRandomSymbol(int birthRow) {
    if (blockSize > 0) {
      blockSize--;
    } else {
      bornSymbolName = GenerateRandomSymbolName(birthRow);

      SymbolBlockSizeRange blockSizeRange = GetBlockSize(bornSymbolName);
      // The integer Random.Range excludes max. The default 1..2 always gives 1, so blockSize is 0
      // and a new name is drawn each step. A 2..4 range repeats the name 1 or 2 more times.
      blockSize = UnityEngine.Random.Range(blockSizeRange.min, blockSizeRange.max) - 1;
    }
    TryPlaceSymbol(birthRow, bornSymbolName);
  }
  private void AddRandomSymbol(int row) {
    TryPlaceSymbol(row, GenerateRandomSymbolName(row));
  }

  /// <summary>
  /// Fills the gap between the old symbols and the result with placeholders, working downward from
  /// birthRow - 1 to bufferRow.
  /// </summary>
  private void AddPlaceHolder() {
    for (int i = birthRow - 1; i >= bufferRow; i--) {
      TryPlaceSymbol(i, GenerateRanomPlacehoaderName(), false);
    }
  }

  // 取得不可能出現的圖示列表
  private List<string> ExcludeSymbols {
    get {
      return symbolWeightSetup.Where(s => s.weight == 0).Select(s => s.name).ToList();
    }
  }

  /// <summary>
  /// The result fills birthRow upward, one entry per row; entries whose area is taken are skipped.
  /// </summary>
  private void AddResult() {
    if (result == null) {
      return;
    }
    for (int i = 0; i < result.Count; i++) {
      TryPlaceSymbol(birthRow + i, result[i]);
    }
  }

  private void CleanBuffer() {
    for (int i = bufferRow; i <= topRow; i++) {
      DestroySymbol(i);
    }
  }

  public void Clear() {
    for (int i = deathRow; i < topRow; i++) {
      DestroySymbol(i);
    }
  }

  public void ClearFloating() {
    if (floating != null) {
      Symbol[] symbols = floating.gameObject.GetComponentsInChildren<Symbol>();
      foreach (Symbol symbol in symbols) {
        symbol.SetFloatingBgActive(false);
        symbolPool.RetakeSymbol(symbol);
      }
    }
  }

  public void Reset(List<string> symbols) {
    Clear();
    RenderInitial(symbols);
    return;
  }

  /// <summary>
  /// Example: with visibleRows 3 and a three-row symbol on rows 2–4, row 4 has section 2, so
  /// bufferRow becomes 5.
  /// </summary>
  private void GetBufferRow() {
    int i = visibleRows + 1;
    for (; symbolSectionMap[i] != 0; i++);
    bufferRow = i;
  }

  #region drop symbols

  public void StartMove() {
    Move();
  }

  // 消耗圖示的 API
  // drops symbols and regenerate new symbols 
  public void DropSymbols(List<int> positions) {
    if (positions.Count == 0) {
      return;
    }
    SlotsHelper.ValidateOrder(positions);

    ResetStepsToDrop();

    // sorted, from 0 to topRow
    List<Symbol> dispearingSymbols = GetSymbols(positions);
    // Assumes positions are in ascending row order, so the first removed symbol is the lowest.
    int firstRowToClean = dispearingSymbols[0].FirstRow;

    List<Symbol> droppingSymbols = GetDropingSymbols(dispearingSymbols);
    ValidateOrder(dispearingSymbols);

    // 被消耗的圖示佔不到的地方，往下掉獨立的掉落數來降落
    foreach (Symbol dispearingSymbol in dispearingSymbols) {
      List<Symbol> affectedSymbols = GetSymbols(dispearingSymbol.FirstRowOfNextSymbol, topRow);
      foreach (Symbol symbolToDrop in affectedSymbols) {
        symbolToDrop.StepsToDrop += dispearingSymbol.length;
      }
    }

    // clean reel cells
    foreach (Symbol symbol in dispearingSymbols) {
      DestroySymbol(symbol);
    }
    // Clears leftover entries above the removed symbols before the droppers re-register lower
    // down.
    ResetMap(firstRowToClean, topRow);

    // drop
    int maxSteps = 0;
    foreach (Symbol symbol in droppingSymbols) {
      symbol.Drop();
      UpdateSymbolReference(symbol, -symbol.StepsToDrop);
      if (symbol.StepsToDrop > maxSteps) {
        maxSteps = symbol.StepsToDrop;
      }
    }

    // generate 
    Helper.Delay(maxSteps * stepTime, delegate() {
      for (int row = birthRow - maxSteps; row <= birthRow; row++) {
        AddRandomSymbol(row);
      }
    });
  }

  /// <summary>
  /// Every symbol from the lowest removed row up to topRow that is not itself being removed, each
  /// listed once.
  /// </summary>
  private List<Symbol> GetDropingSymbols(List<Symbol> dispearingSymbols) {
    int firstRowToClean = dispearingSymbols[0].FirstRow;
    List<Symbol> droppingSymbols = new List<Symbol>();
    List<Symbol> allSymbols = GetSymbols(firstRowToClean, topRow);
    foreach (Symbol symbol in allSymbols) {
      if (dispearingSymbols.Contains(symbol) || droppingSymbols.Contains(symbol))
        continue;
      droppingSymbols.Add(symbol);
    }
    return droppingSymbols;
  }

  private void ResetStepsToDrop() {
    List<Symbol> allSymbols = GetSymbols(deathRow, topRow);
    foreach (Symbol symbol in allSymbols) {
      symbol.StepsToDrop = 0;
    }
  }

  /// <summary>
  /// Only logs an error on unordered input; processing continues.
  /// </summary>
  private void ValidateOrder(List<Symbol> symbols) {
    for (int i = 0; i < symbols.Count - 1; i++) {
      Symbol symbol = symbols[i];
      Symbol next = symbols[i + 1];
      if (symbol.FirstRow > next.FirstRow) {
        Debug.LogError("--- symbol order invalid!!! ---");
      }
    }
  }

  #endregion
}

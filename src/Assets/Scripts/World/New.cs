using UnityEngine;

// 世界の管理: 各マネージャへの窓口
public class World : MonoBehaviour
{
    // マネージャ
    public Akari getAkari()
    { throw new System.NotImplementedException(); }

    public AudioManager getAudio()
    { throw new System.NotImplementedException(); }

    public CharaManager getCharaManager()
    { throw new System.NotImplementedException(); }

    public DungeonManager getDungeonManager()
    { throw new System.NotImplementedException(); }

    public FloorObjManager getFloorObjManager()
    { throw new System.NotImplementedException(); }

    public ItemManager getItemManager()
    { throw new System.NotImplementedException(); }

    public MagicManager getMagicManager()
    { throw new System.NotImplementedException(); }

    public UIManager getUIManager()
    { throw new System.NotImplementedException(); }

    public Village getVillage()
    { throw new System.NotImplementedException(); }

    public SequenceData getSequenceData()
    { throw new System.NotImplementedException(); }

    // シーンのルート
    public Transform getRootField()
    { throw new System.NotImplementedException(); }

    public Transform getRootDungeon()
    { throw new System.NotImplementedException(); }

    public Transform getRootEffect()
    { throw new System.NotImplementedException(); }

    public Transform getMainCamera()
    { throw new System.NotImplementedException(); }

    public ELanguage getLang()
    { throw new System.NotImplementedException(); }

    public bool isVillage()
    { throw new System.NotImplementedException(); }

    public void setDialogFreeze(bool b)
    { throw new System.NotImplementedException(); }

    public void addTotalTurn(int turn)
    { throw new System.NotImplementedException(); }

    // 盤面の問い合わせ
    public bool isAny(Point2D pos)
    { throw new System.NotImplementedException(); }

    public bool isWall(Point2D pos)
    { throw new System.NotImplementedException(); }

    public bool isSolidWall(Point2D pos)
    { throw new System.NotImplementedException(); }

    public bool isOnItem(Point2D pos)
    { throw new System.NotImplementedException(); }

    public ECellType getCellType(Point2D pos)
    { throw new System.NotImplementedException(); }

    public FloorObj getFloorObj(Point2D pos)
    { throw new System.NotImplementedException(); }

    public EHitType hitAny(Point2D pos)
    { throw new System.NotImplementedException(); }

    public CharaBase findChara(Point2D pos)
    { throw new System.NotImplementedException(); }

    public Point2D findEmptyNeighbor(Point2D pos)
    { throw new System.NotImplementedException(); }

    // 進行フラグ
    public bool checkProgress(ulong flag)
    { throw new System.NotImplementedException(); }

    public void doneProgress(ulong flag)
    { throw new System.NotImplementedException(); }

    // セーブ
    public void saveData(bool b)
    { throw new System.NotImplementedException(); }

    public void createSubData(int slot)
    { throw new System.NotImplementedException(); }

    public void mergeSubData()
    { throw new System.NotImplementedException(); }
}

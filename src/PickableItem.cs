using UnityEngine;

/// <summary>
/// Added beside a dropped item's InGameObject: the player touching it after DelayToEnablePick picks
/// it up once, then the item is removed.
/// 1000-1003 buffs, 1100-1101 anqi, 1200 dabaojian, 1300 throwing item, 1310 changshengwan.
/// </summary>
public class PickableItem : MonoBehaviour
{
    public float DelayToEnablePick;
    public int ContentId;

    private float _createTime;
    private bool _picked;

    private void Awake()
    {
        _createTime = GameManager.GameTime;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        TryPick(other);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        TryPick(other);
    }

    private void TryPick(Collider2D other)
    {
        if (_picked || GameManager.GameTime - _createTime < DelayToEnablePick)
        {
            return;
        }

        var player = other.GetComponent<Player>();
        if (!player || player.State == BaseCharacter.StateEnum.Die)
        {
            return;
        }

        _picked = true;

        if (1000 <= ContentId && ContentId <= 1003)
        {
            GameManager.Instance.AttainBuff(ContentId - 1000);
        }
        else if (ContentId == 1100 || ContentId == 1101)
        {
            if (!player.AnqiShooter)
            {
                player.AnqiShooter = player.gameObject.AddComponent<AnqiShooter>();
            }
            var anqiShooter = player.AnqiShooter;
            // The shooter (kept in RoundData) holds one kind of anqi; another kind replaces it.
            int anqiId = ContentId - 1100;
            if (anqiShooter.AnqiId != anqiId)
            {
                anqiShooter.AnqiId = anqiId;
                anqiShooter.Count = 0;
            }
            anqiShooter.Count++;
        }
        else if (ContentId == 1200)
        {
            if (RoundData.DabaojianLevel < MainData.DabaojianMaxLevel)
            {
                RoundData.DabaojianLevel++;
            }
        }
        else if (ContentId == 1310)
        {
            var changshengwan = GetComponent<Changshengwan>();
            ForeverDataHolder.ForeverData.ChangshengwanEatenList[changshengwan.Code] = true;
            ForeverDataHolder.Save();
            GameManager.Instance.PlayerAddHp(MainData.ChangshengwanAddHp);
        }

        Destroy(gameObject);
    }
}

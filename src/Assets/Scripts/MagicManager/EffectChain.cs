/*
 * Plain data record pairing a chain ID and alter-effect ID with a position and shared flag, all
 * set by the constructor.
 */
using UnityEngine;

public class EffectChain
{
    public int mChainID;

    public EAlterEffectID mEffectID;

    public Vector3 mPosition = default(Vector3);

    public bool mIsShared;

    public EffectChain(int id, EAlterEffectID effect_id, Vector3 pos, bool shared)
    {
        mChainID = id;
        mEffectID = effect_id;
        mPosition = pos;
        mIsShared = shared;
    }
}

/*
 * Drives an enemy that takes cover behind pillars and attacks from them. Start queues a network
 * sync routine and BasicLoop through Add. The loop hides behind a pillar from the chapter, stays
 * briefly, then runs ChooseAttack, which chooses between a fly-up, a dash to another pillar, or a
 * peek from the current one. Each movement builds a point array, smooths it with a Catmull-Rom
 * curve and hands it to creature.Move while look or attack routines run alongside. _currentPillar
 * is shared by all routines, and _chapter must be set through ChapterOwner before any hiding
 * happens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 

public class GladiatorAI : AI
{
    public bool _canFlyUp;
 
    public bool _canRunSwitch;

    public bool _canPeekAttack = true;

    private Enemy enemy;

    private PillarChapter _chapter;

    private Pillar _currentPillar;

    private Gladiator _gladiator;

    private bool left;

    /// <summary>
    /// Upper bound in seconds for the stay in cover. The real stay is random in [0.7x, x], so the
    /// default 0.3 gives 0.21 to 0.3 seconds, divided by timeScale.
    /// </summary>
    public float _actionTime = 0.3f;

    public override void Awake()
    {
        _gladiator = creature as Gladiator;
        
        base.Awake();
        
        enemy = creature.dest as Enemy;
    }

    public void Start()
    {
        Add(NetworkSync(), false);
        Add(BasicLoop(), false);
    }

    public void SetPillar(Pillar pillar)
    {
        _currentPillar = pillar;
    }

    public void ChapterOwner(Chapter chp)
    {
        _chapter = chp as PillarChapter;
    }

    /// <summary>
    /// In a network game the base rule decides. Otherwise it picks the nearest supporter that
    /// exists, is enabled and is alive, and falls back to the player when none qualify. Squared
    /// distance gives the same order as real distance without a square root.
    /// </summary>
    public override Targetable FindTarget()
    {
        if (NetworkGame.instance)
        {
            return base.FindTarget();
        }
        
        float attackSq = float.PositiveInfinity;
        
        Destroyable sup = null;
        
        foreach (Destroyable item_0 in Player.Instance.Supporters)
        {
            if (item_0 && item_0.enabled && !item_0.dead)
            {
                float num = (transform.position - item_0.transform.position).sqrMagnitude;
                
                if (num < attackSq)
                {
                    attackSq = num;
                    
                    sup = item_0;
                }
            }
        }
        
        if (sup == null)
        {
            return Targetable.GetTargetable(Player.Instance.gameObject, true);
        }
        else
        {
            return Targetable.GetTargetable(sup.gameObject, true);
        }
    }
    
    public IEnumerator BasicLoop()
    {
        //钝性等待，等待召唤的动画播放完毕
        yield return 0;

        bool turn = false;

        float wait = 1f;

        // Runs for as long as the GameObject exists. Each pass hides, waits, then attacks.
        while (gameObject)
        {
            if (!turn)
            {
                //当还没有选择掩体时就随机选择一个掩体，并前去隐藏
                yield return HideBehindPillar(GetTarget());

                float startTime = Time.time;

                float timing = Random.Range(_actionTime * 0.7f, _actionTime);

                //如果掩体是有效的情况
                while (Time.time - startTime < timing / timeScale && _currentPillar)
                {
                    Vector3 pillarPos = _currentPillar.transform.position;

                    Targetable targetable = GetTargetable();

                    Transform target = targetable.GetTarget();

                    // Angle in the ground plane between the pillar and the target. Above 25
                    // degrees the pillar no longer covers the target's line of sight, so the enemy
                    // re-hides, but only when the target is the Player.
                    float angleY =  Vector3.Angle(
                        (pillarPos - transform.position).ZeroY(),
                        (target.position - transform.position).ZeroY());

                    if (angleY > 25f && targetable.dest is Player)
                    {
                        yield return HideBehindPillar(target);
                    }

                    // With the default _actionTime the stay is shorter than this one-second wait,
                    // so the cover check usually runs once per cycle.
                    yield return Wait(wait / timeScale);
                }
            }

            //确定攻击
            yield return ChooseAttack(true, GetTarget());

            turn = false;
        }
    }

    public IEnumerator ChooseAttack(bool canPeekAttack, Transform target)
    {
        // With fly-up and peek allowed but no run-switch: 70 percent fly-up, 30 percent peek, and
        // no other path is tried.
        if (_canFlyUp && _canPeekAttack && !_canRunSwitch)
        {
            if (Randomer.Chance(70))
            {
                yield return _gladiator.FlyUpAttack(target);
            }
            else
            {
                yield return PeekAttack(target);
            }

            yield break;
        }

        // Gives a 50 percent chance of a movement attack, or always when peeking is off. If
        // peeking is off and neither movement attack is allowed, the routine ends without
        // attacking.
        if (Randomer.Chance(50) || !_canPeekAttack)
        {
            //如果可以跑位攻击或者向上攻击的情况
            if (_canRunSwitch || _canFlyUp)
            {
                //生成一个0到1的随机数来选择攻击方式
                if (Randomer.Chance(50))
                {
                    if (_canRunSwitch)
                    {
                        yield return RunSwitchAttack(target);
                    }
                    else
                    {
                        yield return _gladiator.FlyUpAttack(target);
                    }

                    yield break;
                }

                if (_canFlyUp)
                {
                    yield return _gladiator.FlyUpAttack(target);
                }
                else
                {
                    //跑位攻击
                    yield return RunSwitchAttack(target);
                }

                yield break;
            }
        }

        if (_canPeekAttack)
        {
            //默认攻击
            yield return PeekAttack(target);
        }
    }

    /// <summary>
    /// Waits frame by frame until the pillar stops covering: more than 45 degrees off in the ground
    /// plane or 70 degrees in 3D. It also stops when the object or target is gone. With no pillar
    /// it just keeps polling.
    /// </summary>
    public IEnumerator Angles(Transform target)
    {
        //检查掩体是否有效。
        while (gameObject && target)
        {
            //如果当前掩体为空，则继续循环检测
            if (_currentPillar)
            {
                Vector3 pillarPos = _currentPillar.transform.position;

                float angle = Vector3.Angle(pillarPos - transform.position, target.position - transform.position);
                
                float angleY =  Vector3.Angle(
                    (pillarPos - transform.position).ZeroY(),
                    (target.position - transform.position).ZeroY());
                
                if (angleY > 45 || angle > 70)
                {
                    break;
                }
            }
            
            yield return 0;
        }
    }

    //隐藏
    public IEnumerator HideBehindPillar(Transform target)
    {
        // Prefers a free pillar and falls back to any possible one. If both calls return nothing,
        // the routine only waits one frame.
        if (!_currentPillar)
        {
            _currentPillar = _chapter.GetFreePillar(enemy);
        }
        
        if (!_currentPillar)
        {
            _currentPillar = _chapter.GetPossiblePillar(enemy);
        }

        //当掩体不为空的情况
        if (_currentPillar)
        {
            Vector3[] path = _currentPillar.GetHidingRoad(enemy, target);

            yield return While(creature.Move(Interpolate.NewCatmullRom(path, 7, false), false, true),
                creature.LookAt(_currentPillar.transform.position));
        }

        yield return 0;
    }

    //跑位攻击
    public IEnumerator RunSwitchAttack(Transform target)
    {
        // With more than one possible pillar and none held yet, the enemy first takes cover so the
        // dash has a starting pillar.
        if (_chapter.PossiblePillar(null) > 1 && !_currentPillar)
        {
            yield return HideBehindPillar(target);
        }

        if (_chapter.PossiblePillar(_currentPillar) > 0 && _currentPillar && target)
        {
            Pillar oldPillar = _currentPillar;
            _currentPillar = _chapter.GetDifferentPillar(creature.dest as Enemy, _currentPillar);

            Vector3 oldPos = oldPillar.transform.position;
            Vector3 newPos = _currentPillar.transform.position;
            Vector3 middle = (oldPos + newPos) / 2f;
            Vector3 targetPos = target.position.ZeroY();

            // Turns the half-gap between the pillars 90 degrees about Y to get a sideways offset
            // the size of the hiding radius.
            Vector3 side = Quaternion.Euler(0f, 90f, 0f) * (oldPos - middle);
            side = side.normalized * _currentPillar.GetHidingRadius(enemy);

            Vector3 toTarget = targetPos - middle;
            // If the offset points toward the target it is flipped, so the run curves along the
            // side facing away from the target.
            if (Vector3.Angle(side, toTarget) < 90f)
            {
                side = -side;
            }

            Vector3 oldSide = oldPos + side;
            Vector3 pillarPathPart = GetPillarPath(oldPos, transform.position, oldSide);
            Vector3 hideOffset = (newPos - targetPos).normalized * _currentPillar.GetHidingRadius(enemy);

            Vector3[] path = new Vector3[]
            {
                transform.position,
                pillarPathPart,
                oldSide,
                middle + side,
                newPos + hideOffset
            };
            
            // The attack starts 0.7 seconds into the run while the enemy keeps facing the target.
            // While presumably ends both when the move finishes.
            yield return While(creature.Move(Interpolate.NewCatmullRom(path, 7, false), false, true),
                Parallel(creature.LookAt(target), Sequence(Wait(0.7f), creature.Attack(target, 1))));
        }
    }

    /// <summary>
    /// Returns a point on the hiding circle halfway around the pillar between the current position
    /// and the target. Both are first pulled to unit distance so the bisector is not pulled toward
    /// the farther one.
    /// </summary>
    public Vector3 GetPillarPath(Vector3 pillar, Vector3 current, Vector3 target)
    {
        current = pillar + (current - pillar).normalized;

        target = pillar + (target - pillar).normalized;

        Vector3 forward = ((target + current) / 2) - pillar;

        Vector3 or = pillar + forward.normalized * _currentPillar.GetHidingRadius(enemy);
        // When current and target lie on opposite sides, their average is the pillar itself, so
        // the current direction is turned 90 degrees about Y instead.
        if (forward.sqrMagnitude < float.Epsilon)//向量值为0
        {
            or = pillar + Quaternion.Euler(0f, 90f, 0f) * ((current - pillar).normalized) * _currentPillar.GetHidingRadius(enemy);
        }
        
        return or;
    }
    
    public IEnumerator PeekAttack(Transform target)
    {
        if (_currentPillar)
        {
            Vector3 atkPos = _currentPillar.GetAttackPosition(enemy, target);

            // Direction from the pillar toward the midpoint of the current and attack positions.
            // It is used as a bend point so the path goes around the pillar, not through it.
            Vector3 or = ((transform.position + atkPos) / 2) - _currentPillar.transform.position;

            or.Normalize();

            float radius = _currentPillar.GetHidingRadius(enemy);
            
            // Normalizing a zero vector leaves it zero, so this catches the case where the
            // midpoint is at the pillar centre.
            if (or.sqrMagnitude < float.Epsilon)
            {
                or = _currentPillar.transform.position + Quaternion.Euler(0f, 90f, 0f) *
                                                      ((transform.position - _currentPillar.transform.position)
                                                          .normalized) * radius;
            }
            else
            {
                or = _currentPillar.transform.position + or * radius;
            }

            Vector3[] path = new Vector3[]
            {
                transform.position,
                or,
                atkPos
            };

            yield return While(creature.Move(Interpolate.NewCatmullRom(path, 7, false), false, true),
                creature.LookAt(target));

            // Two attacks in a row from the peek spot, each while facing the target.
            yield return While(creature.Attack(target, 1), creature.LookAt(target));
            
            yield return While(creature.Attack(target, 1), creature.LookAt(target));
        }
    }
}

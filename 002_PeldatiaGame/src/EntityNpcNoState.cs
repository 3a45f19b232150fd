/*
 * Moves a bound NPC object along A* paths with an AILerp mover and calls a callback when it
 * arrives. BindObject caches the AILerp, smoothing modifier and Animator, turns movement off and
 * hooks OnUpdate into the global per-frame update; Free unhooks it and clears everything. MoveTo
 * stores the target and callback, then either teleports (Transfer) or snaps the target to the
 * nearest nav position, sets the speed, searches a path and plays the move animation. While
 * movement is on, each Update checks arrival, turns movement off and runs the callback.
 */
using System;
using Peldatia.FirmWare;
using UnityEngine;
using Pathfinding;

namespace Peldatia.Game
{
    public class EntityNpcNoState : Entity
    {
        protected AILerp _aIPath;
        protected SimpleSmoothModifier _modifier;
        protected Animator _animator;
        Vector3 TargetMovePos;
        Action moveCallBack;

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            _aIPath = GameObject.GetComponentInChildren<AILerp>();
            _modifier = GameObject.GetComponent<SimpleSmoothModifier>();
            _animator = GameObject.GetComponentInChildren<Animator>();
            SetMoveEnable(false);
            // Runs Update every frame from the global adaptor; Free removes this handler, or it
            // would keep firing after release.
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnUpdate;
        }

        void OnUpdate(MonoAdaptor mono)
        {
            Update(Time.deltaTime);
        }

        public override void Update(float delta)
        {
            base.Update(delta);
            if (_aIPath == null)
            {
                return;
            }

            // Arrival is judged as Walk, so only AILerp.reachedDestination counts; turning
            // movement off right after means the callback runs once per MoveTo.
            if (CanMove() && CheckReach(MoveType.Walk, NavHelper.FindNearestNavPos(TargetMovePos)))
            {
                SetMoveEnable(false);
                if (moveCallBack != null)
                {
                    moveCallBack();
                }
            }
        }

        public void MoveTo(Vector3 pos, MoveType moveType, string moveAct = null, Action callBack = null)
        {
            TargetMovePos = pos;
            moveCallBack = callBack;
            var target = pos;
            SetMoveEnable(true);
            // Randomised smoothing varies paths between NPCs: the int Range gives 0, 1 or 2
            // iterations and the offset lies between 0.15 and 0.35.
            _modifier.iterations = UnityEngine.Random.Range(0, 3);
            _modifier.offset = UnityEngine.Random.Range(0.15f, 0.35f);
            
            // With auto-repath off, paths are only computed by the explicit SearchPath calls
            // below.
            _aIPath.autoRepath.mode = AutoRepathPolicy.Mode.Never;
            
            
            // Transfer teleports and leaves movement off, so Update does no arrival check for it.
            if (moveType == MoveType.Transfer)
            {
                GameObject.transform.position = target;
                _aIPath.destination = target;
                _aIPath.SearchPath();
                _aIPath.canMove = false;
                return;
            }

            target = NavHelper.FindNearestNavPos(target);
            //目标点无变化且断寻路
            if (Vector3.SqrMagnitude(_aIPath.destination - target) < 0.1f && _aIPath.canMove)
            {
                //1.寻路中 || 2.已到达
                if (_aIPath.hasPath || _aIPath.pathPending)
                {
                    // Returning here avoids restarting the search and animation for a path already
                    // pending or followed.
                    return;
                }
            }

            SetMoveSpeed(moveType);
            _aIPath.canMove = true;
            _aIPath.destination = target;
            _aIPath.SearchPath();
            _animator.Play(moveAct, 0);

        }

        public bool CheckReach(MoveType moveType, Vector3 pos)
        {
            if (moveType == MoveType.Transfer)
            {
                return true;
            }

            return _aIPath.reachedDestination;
        }


        void SetMoveSpeed(MoveType moveType)
        {
            var speed = GetSpeed(moveType);
            _aIPath.speed = speed;
        }

        /// <summary>
        /// Walk gives 5, Run 8 and Follow 3; any other type logs an error and falls back to 3.
        /// </summary>
        protected float GetSpeed(MoveType moveType)
        {
            switch (moveType)
            {
                case MoveType.Walk:
                    return 5;
                case MoveType.Run:
                    return 8;
                case MoveType.Follow:
                    return 3;
                default:
                    ULogger.Error(1, "错误的取值类型");
                    return 3;
            }
        }

        public void SetMoveEnable(bool canMove)
        {
            _aIPath.canMove = canMove;
        }

        public bool CanMove()
        {
            return _aIPath.canMove;
        }

        public override void Free()
        {
            // Unhooking comes first so no update can reach the nulled fields.
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= OnUpdate;
            _aIPath = null;
            _animator = null;
            _modifier = null;
            TargetMovePos = Vector3.zero;
            moveCallBack = null;
            base.Free();
        }
    }
}

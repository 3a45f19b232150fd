/*
 * Opens one or two door leaves while an entity-layer collider overlaps the animation collider, and
 * eases them shut once that contact stops refreshing a countdown. OnTriggerStay resets
 * _openLifetime to openDuration on every physics step of overlap. LateUpdate decrements it each
 * frame, lerping the leaves toward the open pose while it is positive and back to rest otherwise,
 * and stops working once it falls below -2 × openDuration. For doors marked Outside, OnTriggerExit
 * checks which world-z side an entity left toward and writes the _EnableLight float on that
 * entity's materials.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;


namespace Peldatia.Game
{
    public class Door : MonoBehaviour
    {
        //开门动画根节点
        public Transform door1;

        /// <summary>
        /// Optional second leaf; every animation step checks it for null, so single-leaf doors can
        /// leave it unassigned.
        /// </summary>
        public Transform door2;

        [Header("开门动画类型")]
        public DoorOpenType openType;

        /// <summary>
        /// Seconds the door stays open after the last qualifying overlap; it also sets the closing
        /// window, since LateUpdate keeps easing the leaves shut until the countdown drops below -2
        /// × openDuration (2 s more for the default 1).
        /// </summary>
        public float openDuration = 1f;

        [Header("室内外")]
        public DoorSideType sideType;

        [Header("出口方向")]
        public ExitSide exitSide;
    
        [Header("动画碰撞体")]
        public Collider animCollider;
    
        [Header("光照碰撞体")]
        public Collider lightCollider;
    

        /// <summary>
        /// Starts at 0, so the first frames run the closing branch; positive means open, zero or
        /// negative means closing.
        /// </summary>
        private float _openLifetime;

        private static readonly int _enableLight = Shader.PropertyToID("_EnableLight");

        private void OnTriggerStay(Collider other)
        {
            if(!other.gameObject.layer.Equals(LayerMask.NameToLayer("Entity")))
                return;

            // Both are world-space axis-aligned boxes, so an entity inside this trigger but
            // outside animCollider's box does not hold the door open.
            if (!other.bounds.Intersects(this.animCollider.bounds))
                return;
            
            _openLifetime = openDuration;
        }

        private void OnTriggerExit(Collider other)
        {
            if (sideType != DoorSideType.Outside)
                return;

            //光控开关
            if (other.gameObject.layer == LayerMask.NameToLayer("Entity"))
            {
                var otherPos = other.transform.position;
                var doorLocalPos = this.transform.position;
                // Half the depth of this object's collider marks a dead band: with the door at z =
                // 10 and size.z = 2, leaving past z > 11 counts as the front, z < 9 as the back,
                // and exits in between change nothing.
                var size = GetComponent<Collider>().bounds.size;

                // Renderer.materials yields per-renderer instances, so the value written below
                // affects only this entity.
                var mats = GetMainMaterials(other.gameObject);
                if (otherPos.z > doorLocalPos.z + size.z / 2)
                {
                    // Light is switched on (1) only when the side the entity left toward matches
                    // exitSide, and off (0) otherwise.
                    if (this.exitSide == ExitSide.Front)
                    {
                        SetLightActive(mats, 1.0f);
                    }
                    else
                    {
                        SetLightActive(mats, 0.0f);
                    }
                }
                else if (otherPos.z < doorLocalPos.z - size.z / 2)
                {
                    if (this.exitSide == ExitSide.Back)
                    {
                        SetLightActive(mats, 1.0f);
                    }
                    else
                    {
                        SetLightActive(mats, 0.0f);
                    }
                }
            }
        }

        //使用lateUpdate来设置位置
        //确保在游戏对象和场景中的物体的位置或旋转的其他更改发生之后更新游戏对象的位置或旋转
        private void LateUpdate()
        {
            // Past the closing window the method returns before the decrement, so the countdown
            // stays frozen until OnTriggerStay refreshes it.
            if(_openLifetime < -openDuration * 2) 
                return;
            
            if (_openLifetime > 0)
            {
                switch (this.openType)
                {
                    case DoorOpenType.Horizontal: //平移开关门
                        // A lerp factor of 10 × deltaTime gives an exponential approach: at 60 fps
                        // each frame covers about a sixth of the remaining gap, and on frames
                        // longer than 0.1 s the clamped factor snaps straight to the target.
                        door1.localPosition = Vector3.Lerp(door1.localPosition, new Vector3(-1.5f, 0, 0), 10 * Time.deltaTime);

                        if (door2 != null)
                        {
                            door2.localPosition = Vector3.Lerp(door2.localPosition, new Vector3(1.5f, 0, 0), 10 * Time.deltaTime);
                        }
                        break;
                    case DoorOpenType.RotateForward: //双开门
                        // The two leaves swing to opposite yaw angles; RotateBack below uses the
                        // mirrored signs.
                        door1.localRotation = Quaternion.Lerp(door1.localRotation, Quaternion.Euler(0, -90, 0), 10 * Time.deltaTime);
                        if (door2 != null)
                        {
                            door2.localRotation = Quaternion.Lerp(door2.localRotation, Quaternion.Euler(0, 90, 0), 10 * Time.deltaTime);
                        }
                        break;
                    case DoorOpenType.RotateBack: //双开门
                        door1.localRotation = Quaternion.Lerp(door1.localRotation, Quaternion.Euler(0, 90, 0), 10 * Time.deltaTime);
                        if (door2 != null)
                        {
                            door2.localRotation = Quaternion.Lerp(door2.localRotation, Quaternion.Euler(0, -90, 0), 10 * Time.deltaTime);
                        }
                        break;
                    case DoorOpenType.RotateUp: //卷帘门
                        door1.localRotation = Quaternion.Lerp(door1.localRotation, Quaternion.Euler(-90, 0, 0), 10 * Time.deltaTime);
                        if (door2 != null)
                        {
                            door2.localRotation = Quaternion.Lerp(door2.localRotation, Quaternion.Euler(-90, 0, 0), 10 * Time.deltaTime);
                        }
                        break;
                }
            }
            else
            {
                switch (this.openType)
                {
                    case DoorOpenType.Horizontal: //平移开关门
                        // The closed pose is local zero position or identity rotation, so leaves
                        // must be authored in that pose.
                        door1.localPosition = Vector3.Lerp(door1.localPosition, Vector3.zero, 10 * Time.deltaTime); 
                        if (door2 != null)
                        {
                            door2.localPosition = Vector3.Lerp(door2.localPosition, Vector3.zero, 10 * Time.deltaTime);
                        }
                        break;
                    default:
                        door1.localRotation = Quaternion.Lerp(door1.localRotation, Quaternion.Euler(0, 0, 0), 10 * Time.deltaTime); 
                        if (door2 != null)
                        {
                            door2.localRotation = Quaternion.Lerp(door2.localRotation, Quaternion.Euler(0, 0, 0), 10 * Time.deltaTime);
                        }
                        break;
                }
            }

            // With openDuration 1, the door stays open about 1 s after the last overlap, then
            // eases shut until the countdown passes -2.
            _openLifetime -= Time.deltaTime;
        }

        /// <summary>
        /// 获取具有_EnableLight属性的材质
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private List<Material> GetMainMaterials(GameObject obj)
        {
            // Inactive children are included, so their materials receive the light value too.
            var meshes = obj.GetComponentsInChildren<Renderer>(true);
            var list = new List<Material>();
            foreach (var mesh in meshes)
            {
                foreach (var mat in mesh.materials)
                {
                    if(!mat.HasProperty(_enableLight))
                        continue;
                    
                    list.Add(mat);
                }
            }

            return list;
        }

        /// <summary>
        /// 设置_EnableLight属性的值
        /// </summary>
        /// <param name="materials"></param>
        /// <param name="value"></param>
        private void SetLightActive(List<Material> materials, float value)
        {
            foreach (var mat in materials)
            {
                mat.SetFloat(_enableLight, value);
            }

        }

        /// <summary>
        /// 是否剔除
        /// </summary>
        /// <param name="e"></param>
        void OnStateChanged(CullingGroupEvent e)
        {
            // The GameObject is activated when the event reports it became visible and deactivated
            // for every other event.
            if (e.hasBecomeVisible)
            {
                gameObject.SetActivate(true);
            }
            else
            {
                gameObject.SetActivate(false);
            }
        }
    }
}

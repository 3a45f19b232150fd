/*
 * Serialized patch repository record; Patcher copies force into the brief's forceUpdate, and
 * errcode defaults to 0.
 */
using System;
using UnityEngine;
namespace Peldatia.FirmWare
{
	[Serializable]
	public class Repository
	{
		[Header("要求的底包版本")]
		public int patchFrom;

		[Header("资源下载根节点")]
		public string downloadRoot;

		[Header("最新版本号")]
		public int latest;

		[Header("是否强制更新")]
		public bool force;

		[Header("默认为0")]
		public int errcode;

		[Header("包体个性化设置")]
		[SerializeField]
		public PackageWebConfig exten;
	}
}

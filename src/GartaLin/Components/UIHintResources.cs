/*
 * Fills a row of hint slots with a cost: each slot shows one resource's count and icon, tinted red
 * when checkResources is set and stock is short. For any worker type other than WORKER, the first
 * slot shows that worker and the resources shift one slot right. The resource and worker managers
 * come from the uFrame container on first use unless assigned.
 */
using UnityEngine;
using GartaLin.Services;
using UnityEngine.UI;
using GartaLin.Classes;
using System.Linq;

namespace GartaLin.Components {
	public class UIHintResources : MonoBehaviour
	{
		private ResourceManager _resourceManager;
        /// <summary>
        /// Resolved lazily on first read and then cached; the setter can supply one instead.
        /// </summary>
        public ResourceManager resourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>();
                }
                return _resourceManager;
            }

            set
            {
                _resourceManager = value;
            }
        }

        private WorkerManager _workerManager;
        public WorkerManager workerManager
        {
            get
            {
                if (_workerManager == null)
                {
                    _workerManager = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>();
                }
                return _workerManager;
            }

            set
            {
                _workerManager = value;
            }
        }

        private UIHintResourceSlot[] slots;
		private readonly Color textColor = new Color(0.141176477f, 0.0352941193f, 0.00392156886f, 255f);

		public void Awake()
		{
			slots = GetComponentsInChildren<UIHintResourceSlot>();
		}

		/// <summary>
		/// Shows the worker as a cost of 1 with its icon. If the player lacks that worker the slot
		/// turns red and, on click, reads "-1" and calls MarkBuilding. If the worker exists, a
		/// click hides the slot.
		/// </summary>
		void WorkerSlotHandler(UIHintResourceSlot slot, WorkerEntity.eWorkerType workerType, bool click)
		{
			slot.gameObject.SetActive(true);
			slot.SetText("1");            
			// Icon paths come from the lower-cased enum name, so a member named FOO loads
			// "Icons/SimpleResources/foo".
			slot.SetIcon("Icons/SimpleResources/" + workerType.ToString().ToLower());
			slot.SetTextColor(textColor);

			if(!workerManager.IsHaveWorker(workerType))
			{
				slot.SetTextColor(Color.red);

				if(click)
				{
					slot.SetText("-1");
					MarkBuilding(workerType);
				}
			}else
			{
				if(click)
				{
					slot.gameObject.SetActive(false);
				}
			}
		}

		void MarkBuilding(WorkerEntity.eWorkerType workerType)
		{
			var buildings = FindObjectsOfType<LivingBuilding>();

			foreach(var building in buildings)
			{

			}
		}

		public void Setup(Resource[] resources, bool checkResources = false, WorkerEntity.eWorkerType workerType = WorkerEntity.eWorkerType.WORKER, bool click = false)
		{
			if(workerType == WorkerEntity.eWorkerType.WORKER)
			{
				// Resources map one to one onto slots: extra slots are hidden, and resources
				// beyond the slot count are not shown.
				for(int i = 0; i < slots.Length; ++i)
				{
					if(i < resources.Length)
					{
						slots[i].gameObject.SetActive(true);
						slots[i].SetText(resources[i].Count.ToString());
						slots[i].SetIcon("Icons/SimpleResources/" + resources[i].Type.ToString().ToLower());
						slots[i].SetTextColor(textColor);

						if(checkResources)
						{
							// A negative count is also marked red, whatever the stock.
							if(resourceManager.GetCount(resources[i].Type) < resources[i].Count || resources[i].Count < 0)
							{
								slots[i].SetTextColor(Color.red);
							}
						}
					}else
					{
						slots[i].gameObject.SetActive(false);
					}
				}


			}else
			{
				// Example with 5 slots and 3 resources: slot 0 shows the worker, slots 1 to 3 show
				// resources 0 to 2, and slot 4 is hidden because 4 < 3 + 1 fails.
				WorkerSlotHandler(slots[0], workerType, click);

				for(int i = 1; i < slots.Length; ++i)
				{
					if(i < (resources.Length + 1))
					{
						slots[i].gameObject.SetActive(true);
						slots[i].SetText(resources[i - 1].Count.ToString());
						slots[i].SetIcon("Icons/SimpleResources/" + resources[i - 1].Type.ToString().ToLower());
						slots[i].SetTextColor(textColor);

						if(checkResources)
						{
							if(resourceManager.GetCount(resources[i - 1].Type) < resources[i - 1].Count || resources[i - 1].Count < 0)
							{
								slots[i].SetTextColor(Color.red);
							}
						}
					}else
					{
						slots[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}

}

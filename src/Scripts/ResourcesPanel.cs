/*
 * Level inventory panel that keeps one InventoryObject per shown resource sprite and one per shown
 * hero type. Awake subscribes to the level controller's resource event and the unit controller's
 * worker event, then builds both sections at once. Resource cells are created the first time they
 * appear and then only get count updates. Hero cells are also created when first needed, but they
 * are destroyed when no worker of that type is left. The inspector dictionaries decide which cells
 * appear, where they go and what clicks send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using RotaryHeart.Lib.SerializableDictionary;

namespace game
{
    /// <summary>
    /// Worker types shown as heroes, each mapped to the sprite that also keys its cell, so two
    /// types with the same sprite share one cell.
    /// </summary>
    [Serializable]
    public class PeopleTypeToSpriteDict : SerializableDictionaryBase<E_PEOPLE_TYPE, Sprite> {}

    /// <summary>
    /// Maps a resource sprite to a message name, used as a click action and as the message sent
    /// when a non-spendable item first appears.
    /// </summary>
    [Serializable] public class SpriteToActionDict : SerializableDictionaryBase<Sprite, string> {}
    
    public class ResourcesPanel : MonoBehaviour
    {
        [SerializeField] private InventoryObject _inventoryObjectPrefab;
        [SerializeField] private Transform _baseResourcesTransform;
        [SerializeField] private Transform _inventoryTransform;
        [SerializeField] private Transform _heroesTransform;

        [SerializeField] public PeopleTypeToSpriteDict PeopleTypesToShow;
        [SerializeField] public SpriteToActionDict ApplicableResources;
        [SerializeField] public SpriteToActionDict NonSpendableResources;
        
        /// <summary>
        /// Keyed by resource sprite. Entries are only added here, so a cell stays once created.
        /// </summary>
        private readonly Dictionary<Sprite, InventoryObject> _resourceHolders = new Dictionary<Sprite, InventoryObject>();
        private readonly Dictionary<Sprite, InventoryObject> _heroesHolders = new Dictionary<Sprite, InventoryObject>();
        private CUnitController _unitController;
        private CLevelController _levelController;

        /// <summary>
        /// Returns null for a sprite that has no cell yet.
        /// </summary>
        [CanBeNull] public GameObject GetResourceCell(Sprite res)
        {
            if (!_resourceHolders.ContainsKey(res))
                return null;

            return _resourceHolders[res].gameObject;
        }

        private void UpdateHeroes()
        {
            // Only workers whose type has an entry in PeopleTypesToShow are counted.
            var workers = _unitController.GetWorkers().FindAll(w => PeopleTypesToShow.Keys.Contains(w.WorkerType));
            
            foreach (IWorker worker in workers)
            {
                var sprite = PeopleTypesToShow[worker.WorkerType];
                // The count is recomputed for each worker, so a type with three workers updates
                // its cell three times, each time with 3.
                int count = workers.Count(w => w.WorkerType == worker.WorkerType);

                if (!_heroesHolders.ContainsKey(sprite))
                {
                    var inventoryObject = Instantiate(_inventoryObjectPrefab);
                    var settings = new InventoryObjectSettings
                    {
                        Image = sprite, 
                        Count = count, 
                        Type = InventoryObjectType.Hero,
                    };
                    inventoryObject.Init(settings);
                    inventoryObject.transform.SetParent(_heroesTransform, false);
                    _heroesHolders[sprite] = inventoryObject;
                }

                _heroesHolders[sprite].UpdateCount(count);
            }

            // Removes the cells of listed types that now have no workers, so the hero section
            // shrinks when a type disappears.
            foreach (var (workerType, sprite) in PeopleTypesToShow)
            {
                if (
                    workers.Count(w => w.WorkerType == workerType) == 0 && _heroesHolders.ContainsKey(sprite)
                   )
                {
                    Destroy(_heroesHolders[sprite].gameObject);
                    _heroesHolders.Remove(sprite);
                }
            }
        }

        private void UpdateResources(ResourceList resourceList)
        {
            foreach (var resource in resourceList)
            {
                // Resources that IsNeedShow rejects get no cell and no count updates.
                if (ResourceList.IsNeedShow(resource.Key))
                {
                    if (!_resourceHolders.ContainsKey(resource.Key))
                    {
                        var settings = new InventoryObjectSettings
                        {
                            Image = resource.Key, 
                            Count = resource.Value,
                            Type = GetInventoryItemTypeBySprite(resource.Key),
                        };
                        if (ApplicableResources.ContainsKey(resource.Key))
                            settings.OnClickFunction = ApplicableResources[resource.Key];
                        // Sent once, when the cell is first created. The key is always present
                        // here, because this type is chosen only when NonSpendableResources
                        // contains the sprite.
                        if (settings.Type == InventoryObjectType.NonSpendableItem)
                            CLevelController.Instance.SendMessage(NonSpendableResources[resource.Key], resource.Key);

                        // Base resources go to their own row, and both kinds of item share the
                        // inventory row.
                        var parent = settings.Type == InventoryObjectType.BaseResource
                            ? _baseResourcesTransform
                            : _inventoryTransform;
                        var inventoryObject = Instantiate(_inventoryObjectPrefab, parent);
                        inventoryObject.Init(settings);
                        _resourceHolders[resource.Key] = inventoryObject;
                    }

                    _resourceHolders[resource.Key].UpdateCount(resource.Value);
                }
            }
        }

        private InventoryObjectType GetInventoryItemTypeBySprite(Sprite resKey)
        {
            // Order matters: a base resource stays BaseResource even if it is also listed as
            // non-spendable.
            if (ResourceList.IsBase(resKey))
                return InventoryObjectType.BaseResource;
            if (!NonSpendableResources.ContainsKey(resKey))
                return InventoryObjectType.SpendableItem;
            return InventoryObjectType.NonSpendableItem;
        }

        private void UpdateResourcePanelUi()
        {
            UpdateResources(_levelController.Resources);
        }

        private void Awake()
        {
            _levelController = CLevelController.Instance;
            _unitController = _levelController.GetUnitController();
            _levelController.OnResourceCountChange.AddListener(UpdateResourcePanelUi);
            _unitController.OnWorkersCountChange.AddListener(UpdateHeroes);
            // Builds both sections right away instead of waiting for the first change event.
            UpdateHeroes();
            UpdateResourcePanelUi();
        }
    }
}

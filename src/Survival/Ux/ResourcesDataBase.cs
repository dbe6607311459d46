/*
 * Stores resource definitions in an asset that can be searched by uid. Each resource node in a
 * scene gets a generated uid and registers with the resources manager when injected. The manager
 * then switches the node between its full and empty objects.
 */
using System;
using System.Linq;
using Acme.Helpers;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Survival.Ux
{
    [CreateAssetMenu(menuName = "Survival/ResourcesData" , fileName = "Data")]
    public partial class ResourcesDataBase : ScriptableObject{
        [SerializeField] private System.Collections.Generic.List<Resource> _resources = new System.Collections.Generic.List<Resource>();
        
        public Resource Find(string uid){
            // Single throws when no entry or more than one entry has the uid, so each uid must
            // appear exactly once.
            return _resources.Single( x => x.Uid == uid );
        }
    }
    
    public partial class ResourcesId : MonoBehaviour{
        [SerializeField] private string _resource;
        [SerializeField] private GameObject _full;
        [SerializeField] private GameObject _empty;
        private string _uid;

        [Inject]
        private void Register(ResourcesManager manager){
            // The uid is random for each injection, so it differs between sessions. The manager
            // marks empty nodes by this uid.
            _uid = Random.Range(0,99999999) + "acxz" + Random.Range(-12132131,12);
            manager.Register(this);
        }

        public void Full(){
            _full.SetActive(true);
            _empty.SetActive(false);
        }
        
        public void Empty(){
            _full.SetActive(false);
            _empty.SetActive(true);
        }

        public string Uid => _uid;

        public string Resource => _resource;
    }
}

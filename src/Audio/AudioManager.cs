/*
 * Keeps track of sound effects played through AudioController and of the sound alter instances
 * that change them, and links both by tag and by owning status instance so they can be stopped
 * together. PlaySFX registers each new AudioObject and attaches any active alters for its tags,
 * while ApplyGlobalSoundAlter does the reverse and attaches a new alter to objects already playing
 * with matching tags. Active alters sit in a list sorted by ascending priority, and a separate
 * count bounds the loops in Update and StopSoundEffect. Stopped alters go back into a per-type
 * queue, and GetOrCreateAlterInstance takes from that queue before constructing new instances by
 * reflection. Music triggers form a stack whose front entry picks the playlist, and Initialize
 * must run before that stack is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rules;

namespace Audio
{
		/// <summary>
		/// Initialize fetches the RulesHandle with GetComponent, and this attribute makes Unity add
		/// one to the GameObject alongside this component.
		/// </summary>
		[RequireComponent( typeof(RulesHandle) )]
		public class AudioManager : Singleton<AudioManager>
		{
				/// <summary>
				/// Every AudioObject started by PlaySFX that StopSoundEffect has not yet handled.
				/// </summary>
				private List<AudioObject> m_activeAudioObjects = new List<AudioObject>();
				/// <summary>
				/// Audio objects started on behalf of a status instance, keyed by its id, so
				/// StatusExpired can stop them.
				/// </summary>
				private Dictionary<int,List<AudioObject>> m_audioObjectsByStatusID = new Dictionary<int,List<AudioObject>>();
				/// <summary>
				/// Audio objects grouped by trigger tag, so that an alter applied later can find
				/// the objects it should target.
				/// </summary>
				private Dictionary<string,List<AudioObject>> m_audioObjectbyTags = new Dictionary<string, List<AudioObject>>();
				
				/// <summary>
				/// Global alters applied for a status instance, keyed by its id, so StatusExpired
				/// can stop them.
				/// </summary>
				private Dictionary<int,List<SoundAlterInstance>> m_soundAltersByStatusID = new Dictionary<int,List<SoundAlterInstance>>();
				/// <summary>
				/// Alters grouped by affected tag; StopSoundAlter removes an alter from every tag
				/// it lists.
				/// </summary>
				private Dictionary<string,List<SoundAlterInstance>> m_soundAltersByTags = new Dictionary<string, List<SoundAlterInstance>>();
				/// <summary>
				/// Sorted by ascending Definition.priority by ActivateSoundAlter, and Update runs
				/// the alters in this order.
				/// </summary>
				private List<SoundAlterInstance> m_activeSoundAlters = new List<SoundAlterInstance>();
				/// <summary>
				/// Must equal m_activeSoundAlters.Count because several loops use it as their
				/// bound. ActivateSoundAlter raises it, StopSoundAlter lowers it and
				/// StopAllSoundAlters resets it.
				/// </summary>
				private int m_activeSoundAltersCount;
				
				// Pre-buffered pool of alters.
				//! List of AlterInstance that are free to use. We grab from here first before creating a new Alter. 
				private Dictionary<string, Queue<SoundAlterInstance>> m_soundAlterPoolByType = new Dictionary<string, Queue<SoundAlterInstance>>();
				
				/// <summary>
				/// Alter instances created from the local alter definitions of one played object,
				/// keyed by its instance id, and stopped together with it.
				/// </summary>
				private Dictionary<int,List<SoundAlterInstance>> m_localAltersByAudioObjectID = new Dictionary<int,List<SoundAlterInstance>>();

				/// <summary>
				/// Index 0 holds the most recently added trigger that is still present, and its
				/// playlist is the one set.
				/// </summary>
				private List<MusicTrigger> m_musicTriggerStack;
				
				private RulesHandle m_rulesHandle;

	
				public RulesHandle RulesHandle
				{
						get
						{
								return m_rulesHandle;
						}
				}
				
				/// <summary>
				/// When pooling is on, each registered alter type gets prebufferedAlterPoolCount
				/// instances; for example, 3 types and a count of 4 give 12 pre-built instances.
				/// When it is off, only the prebuffering is skipped: the field initializer has
				/// already created an empty pool, so StopSoundAlter still queues stopped alters for
				/// reuse.
				/// </summary>
				public void Initialize( bool soundAlterPoolEnabled, int prebufferedAlterPoolCount )
				{
						m_rulesHandle = gameObject.GetComponent<RulesHandle>();
						
						// If no status is found under this name, none is applied and
						// initialization continues.
						Status status = RulesManager.instance.GetByName<Status>( "AudioManager", false );
						if ( status != null )
						{
								m_rulesHandle.RulesMixin.AddStatus( status, gameObject, gameObject );
						}
						
						m_musicTriggerStack = new List<MusicTrigger>(); 
						
						if ( soundAlterPoolEnabled )
						{
								m_soundAlterPoolByType = new Dictionary<string, Queue<SoundAlterInstance>>();
								var typeList = SoundAlterInstance.SoundAlterTypes.GetTypeNameList();
								foreach ( var typeUsage in typeList )
								{
										// Guards against a type name that appears more than once
										// in the list, so its queue is created only once and is
										// then filled once for each appearance.
										if ( !m_soundAlterPoolByType.ContainsKey(typeUsage) )
										{
												m_soundAlterPoolByType.Add( typeUsage, new Queue<SoundAlterInstance>() );
										}
										for ( int i = 0; i < prebufferedAlterPoolCount; i++ )
										{
												m_soundAlterPoolByType[typeUsage].Enqueue( CreateSoundAlterInstance( typeUsage ) );
										}
								}
						}
						
						// The pre-transition handler stops every tracked sound effect before the
						// scene changes.
						GameManager.Instance.OnPreTransitionScene += transitionSceneEvent_OnPreTransitionScene;
            GameManager.Instance.OnPostTransitionScene += transitionSceneEvent_OnPostTransitionScene;
				}
		
		
				private void transitionSceneEvent_OnPostTransitionScene()
				{
				}


				/// <summary>
				/// The active list is copied to an array before StopSoundEffect runs, because that
				/// method removes entries from it. Global alters stay active here; only the local
				/// alters attached to each object are stopped.
				/// </summary>
				private void transitionSceneEvent_OnPreTransitionScene()
				{
						m_audioObjectsByStatusID.Clear();
						m_audioObjectbyTags.Clear();
						var audioObjects = m_activeAudioObjects.ToArray();
						m_activeAudioObjects.Clear();
						foreach ( AudioObject audioObject in audioObjects )
						{
								StopSoundEffect( audioObject );
						}
				}
		
				public void PlaySFX( SFXTrigger sfxTrigger, Transform target )
				{
						PlaySFX( sfxTrigger, target, null, null );
				}
		
				/// <summary>
				/// Returns without playing when the debug flag is off, the trigger is null or no
				/// AudioController instance exists. An invalid ID is only logged, and playback is
				/// still attempted.
				/// </summary>
				public void PlaySFX( SFXTrigger sfxTrigger, Transform target, StatusInstance si, List<SoundAlter> localAlters )
				{
						if ( !GameManager.Instance.Debug.debugPlaySFX ) return;
		
						if ( sfxTrigger != null && AudioController.DoesInstanceExist() )
						{								
								if ( string.IsNullOrEmpty( sfxTrigger.sfx ) )
								{
										Debug.LogError( "PlaySFX called with a null or empty audioID parameter" );
										return;
								}
						
								if ( !AudioController.IsValidAudioID( sfxTrigger.sfx ) )
								{
										Debug.LogError( "AudioID " + sfxTrigger.sfx + " is not valid." );
								}
		
								if ( target == null )
								{
										Debug.LogError( "PlaySFX called with a null target parameter" );
										return;
								}
						
								// The sound is parented to the target only when the trigger's
								// parent flag is set; otherwise it is only placed at the target's
								// current position.
								AudioObject audioObject = AudioController.Play( sfxTrigger.sfx, target.position, sfxTrigger.parent ? target : null );
				
						
								if ( audioObject == null )
								{
										return;
								}
						
								// Move these objects into a parent that we can hook global resources into 
								audioObject.transform.parent = transform;

								// Naughty, but it gets the job done.
								AudioLowPassFilter lowpass = audioObject.GetComponent<AudioLowPassFilter>();
								if ( lowpass == null )
								{
										lowpass = audioObject.gameObject.AddComponent<AudioLowPassFilter>();
								}
								// Every played object ends up with a disabled AudioLowPassFilter,
								// whether or not it already had one.
								lowpass.enabled = false;
		
								m_activeAudioObjects.Add( audioObject );
						
								// If a tag appears twice in the trigger, the object is added to
								// that tag's list twice and receives AddTarget twice from each
								// matching alter.
								foreach ( string tag in sfxTrigger.tags )
								{
										if ( !m_audioObjectbyTags.ContainsKey( tag ) )
										{
												m_audioObjectbyTags.Add( tag, new List<AudioObject>() );
										}
										m_audioObjectbyTags[tag].Add( audioObject );
										
										if ( m_soundAltersByTags.ContainsKey( tag ) )
										{
												foreach ( SoundAlterInstance soundAlter in m_soundAltersByTags[tag] )
												{
														if ( !m_activeSoundAlters.Contains( soundAlter ) )
														{
																// Only add active alters
																continue;
														}
														soundAlter.AddTarget( audioObject );
												}
										}
								}
								
								// Each local definition gets its own instance, which is added to
								// the shared active list so Update drives it, but it is also
								// recorded under this object so StopSoundEffect can stop it.
								if ( localAlters != null && localAlters.Count > 0 )
								{
										List<SoundAlterInstance> alterInstanceList = new List<SoundAlterInstance>();
		
										foreach ( SoundAlter alter in localAlters )
										{
												SoundAlterInstance alterInstance = GetOrCreateAlterInstance( alter );
												alterInstance.Start();
												ActivateSoundAlter( alterInstance );
												alterInstance.AddTarget( audioObject );
												alterInstanceList.Add( alterInstance );
										}
		
										// Dictionary.Add throws if this instance id already has an
										// entry. StopSoundEffect removes the entry, so an object
										// must be stopped before it is played again with local
										// alters.
										m_localAltersByAudioObjectID.Add( audioObject.GetInstanceID(), alterInstanceList );
								}
						
								// When playback completes, StopSoundEffect runs and clears this
								// object from all tracking.
								audioObject.completelyPlayedDelegate += StopSoundEffect;
						
								if ( si != null )
								{
										if ( !m_audioObjectsByStatusID.ContainsKey( si.id ) )
										{
												m_audioObjectsByStatusID.Add( si.id, new List<AudioObject>() );
										}
										m_audioObjectsByStatusID[si.id].Add( audioObject );
								}
						}
				}
		
				/// <summary>
				/// Removing an object that is not in a list does nothing, so a repeat call only
				/// calls Stop again and finds no local entry. This method leaves
				/// m_audioObjectsByStatusID untouched, because StatusExpired and the scene
				/// transition clear that map.
				/// </summary>
				public void StopSoundEffect( AudioObject audioObject )
				{
						if ( audioObject == null )
						{
								return;
						}
						
						audioObject.Stop();
	
						m_activeAudioObjects.Remove( audioObject );
	
						foreach ( List<AudioObject> audioObjectList in m_audioObjectbyTags.Values )
						{
								audioObjectList.Remove( audioObject );
						}
						
						// RemoveTarget is called on every active alter, since local and global
						// alters alike may target this object.
						for ( int i = 0; i < m_activeSoundAltersCount; i++ )
						{
								m_activeSoundAlters[i].RemoveTarget( audioObject );	
						}
						
						int instanceID = audioObject.GetInstanceID();
						
						if ( m_localAltersByAudioObjectID.ContainsKey( instanceID ) )
						{
								List<SoundAlterInstance> alterInstanceList = m_localAltersByAudioObjectID[instanceID];
			
								foreach ( SoundAlterInstance alter in alterInstanceList )
								{
										StopSoundAlter( alter );
								}
			
								m_localAltersByAudioObjectID.Remove( instanceID );
						}
				}
		
				/// <summary>
				/// Looks up the constructor registered for the type name and invokes it with no
				/// arguments.
				/// </summary>
				private SoundAlterInstance CreateSoundAlterInstance( string type )
				{
						SoundAlterInstance alter = null;
						
						System.Reflection.ConstructorInfo ca = SoundAlterInstance.SoundAlterTypes.GetConstructor( type );
						alter = ca.Invoke( System.Type.EmptyTypes ) as SoundAlterInstance;

						return alter;
				}
		
				/// <summary>
				/// Pooled and new instances both go through ReuseInstance and then ResetInstance,
				/// so the caller gets either one bound to the definition in the same state. An
				/// empty type is only logged.
				/// </summary>
				private SoundAlterInstance GetOrCreateAlterInstance( SoundAlter definition )
				{
						SoundAlterInstance alter = null;
						
						if ( string.IsNullOrEmpty( definition.type ) )
						{
								Debug.LogError( definition.name + " is trying to be used without defining a type!" );
						}
				
						if ( m_soundAlterPoolByType != null && m_soundAlterPoolByType.ContainsKey( definition.type ) && m_soundAlterPoolByType[definition.type].Count > 0 )
						{
								alter = m_soundAlterPoolByType[definition.type].Dequeue();
						}
						else
						{
								alter = CreateSoundAlterInstance( definition.type );
						}
								
						alter.ReuseInstance( definition );
						alter.ResetInstance();
								
						return alter;
				}
		
				/// <summary>
				/// Tags a global alter so that objects already playing and objects played later
				/// with a matching tag are both targeted. The status link lets StatusExpired stop
				/// it.
				/// </summary>
				public void ApplyGlobalSoundAlter( SoundAlter alter, StatusInstance si )
				{
						SoundAlterInstance alterInstance = GetOrCreateAlterInstance( alter );
						alterInstance.Start();
						ActivateSoundAlter( alterInstance );
						
						foreach ( string tag in alter.affectedTags )
						{
								if ( !m_soundAltersByTags.ContainsKey( tag ) )
								{
										m_soundAltersByTags.Add( tag, new List<SoundAlterInstance>() );
								}
								m_soundAltersByTags[tag].Add( alterInstance );
								
								if ( m_audioObjectbyTags.ContainsKey( tag ) )
								{
										foreach ( AudioObject audioObject in m_audioObjectbyTags[tag] )
										{
												alterInstance.AddTarget( audioObject );
										}
								}
						}
						
						if ( si != null )
						{
								if ( !m_soundAltersByStatusID.ContainsKey( si.id ) )
								{
										m_soundAltersByStatusID.Add( si.id, new List<SoundAlterInstance>() );
								}
								m_soundAltersByStatusID[si.id].Add( alterInstance );
						}
				}
		
				/// <summary>
				/// Removing the alter from the active list acts as the guard: an alter that is not
				/// active returns at once, so it is stopped and pooled only once.
				/// </summary>
				public void StopSoundAlter( SoundAlterInstance alterInstance )
				{
						if ( !m_activeSoundAlters.Remove( alterInstance ) )
						{
								return;
						}
						alterInstance.Stop();
						alterInstance.ResetInstance();
						m_activeSoundAltersCount--;
		
						// The alter is not removed from the status or local maps here;
						// StatusExpired and StopSoundEffect clear their own entries after calling
						// this method.
						foreach ( string tag in alterInstance.Definition.affectedTags )
						{
								if ( m_soundAltersByTags.ContainsKey( tag ) )
								{
										m_soundAltersByTags[tag].Remove( alterInstance );
								}
						}
						
						if ( m_soundAlterPoolByType != null )
						{
								var alterType = alterInstance.Definition.type;
								if ( !m_soundAlterPoolByType.ContainsKey( alterType ) )
								{
										m_soundAlterPoolByType.Add( alterType, new Queue<SoundAlterInstance>() );
								}
								
								// The pooled instance keeps its old Definition until
								// GetOrCreateAlterInstance binds it to a new one.
								m_soundAlterPoolByType[alterType].Enqueue( alterInstance );	
						}
				}
		
				// Grabs anything in the list of active Alters that applies to this tag and stops it immediately
				public void StopSoundAlterByTag( string affectedTag )
				{
						if ( m_soundAltersByTags.ContainsKey( affectedTag ) )
						{
								// The list is copied because StopSoundAlter removes each alter
								// from this same list.
								var similarSongs = m_soundAltersByTags[affectedTag].ToArray();
								for ( int i = 0; i < similarSongs.Length; i++ )
								{
										StopSoundAlter( similarSongs[i] );
								}
						}
				}
				
				/// <summary>
				/// Each alter goes through StopSoundAlter so it is returned to the pool. Local
				/// alter lists stay recorded, and when their objects stop later, StopSoundAlter
				/// returns early because those alters are no longer active.
				/// </summary>
				public void StopAllSoundAlters()
				{
						var activeAlters = m_activeSoundAlters.ToArray();
						for ( int i = 0; i < activeAlters.Length; i++ )
						{
								StopSoundAlter( activeAlters[i] );
						}
			
						m_soundAltersByStatusID.Clear();
						m_soundAltersByTags.Clear();
						m_activeSoundAlters.Clear();
			
						m_activeSoundAltersCount = 0;
				}

				// Expects Status to be active, called in the Removal step. 
				public void StatusExpired( StatusInstance statusInstance )
				{
						int statusInstanceID = statusInstance.id;
			
						if ( m_audioObjectsByStatusID.ContainsKey( statusInstanceID ) )
						{
								for ( int i = 0, c = m_audioObjectsByStatusID[statusInstanceID].Count; i < c; i++ )
								{
										StopSoundEffect( m_audioObjectsByStatusID[statusInstanceID][i] );
								}
								m_audioObjectsByStatusID[statusInstanceID].Clear();
								m_audioObjectsByStatusID.Remove( statusInstanceID );
						}
			
						if ( m_soundAltersByStatusID.ContainsKey( statusInstanceID ) )
						{
								for ( int i = 0, c = m_soundAltersByStatusID[statusInstanceID].Count; i < c; i++ )
								{
										StopSoundAlter( m_soundAltersByStatusID[statusInstanceID][i] );
								}
								m_soundAltersByStatusID[statusInstanceID].Clear();
						}
				}
		
				/// <summary>
				/// Stops every sound with this ID inside AudioController; this method does not
				/// update the tracking lists itself.
				/// </summary>
				public void StopSFX( string audioID )
				{
						if ( string.IsNullOrEmpty( audioID ) )
						{
								Debug.LogError( "StopSFX called with a null or empty audioID parameter" );
								return;
						}
						
						if ( !AudioController.IsValidAudioID( audioID ) )
						{
								Debug.LogError( "AudioID " + audioID + " is not valid." );
						}
						
						// Kill all sounds with this ID.
						AudioController.Stop( audioID );
				}
		
				public void PlayMusicPlaylist()
				{
						if ( !GameManager.Instance.Debug.debugPlayMusic ) return;
						
						AudioController.PlayMusicPlaylist();
				}
		
				public void StopMusicPlaylist()
				{
						AudioController.StopMusic();
				}
		
				/// <summary>
				/// The new trigger goes to the front of the stack and its playlist is set and
				/// played right away.
				/// </summary>
				public void AddMusicTrigger( MusicTrigger musicTrigger )
				{
						if ( m_musicTriggerStack == null )
						{
								Debug.LogError( "Trying to add a music trigger before the m_musicTriggerStack has been created." );
								return;
						}
			
						if ( musicTrigger == null )
						{
								Debug.LogError( "AddMusicTrigger called with a null musicTrigger parameter" );
								return;
						}
				
						m_musicTriggerStack.Insert( 0, musicTrigger );
						SetMusicPlaylist( musicTrigger.playList );
						PlayMusicPlaylist();
				}
				
				/// <summary>
				/// An invalid ID is only logged, and the single ID is still passed on as a
				/// one-entry playlist.
				/// </summary>
				public void SetMusicPlaylist( string playList )
				{
						if ( playList == null )
						{
								Debug.LogError( "SetMusicPlaylist called with a null playList parameter" );
								return;
						}
						
						if ( !AudioController.IsValidAudioID( playList ) )
						{
								Debug.LogError( "AudioID " + playList + " is not valid." );
						}
				
						string[] pl = { playList };
				
						AudioController.SetMusicPlaylist( pl );
				}
		
				/// <summary>
				/// Only removing the front trigger changes what plays. For example, with a stack of
				/// [B, A], removing B makes A the front and plays its playlist, while removing A
				/// leaves B playing untouched.
				/// </summary>
				public void RemoveMusicTrigger( MusicTrigger musicTrigger )
				{
						if ( m_musicTriggerStack == null )
						{
								Debug.LogError( "Trying to remove a music trigger before the m_musicTriggerStack has been created." );
								return;
						}
			
						if ( musicTrigger == null )
						{
								Debug.LogError( "RemoveMusicTrigger called with a null musicTrigger parameter" );
								return;
						}
				
						if ( m_musicTriggerStack.Contains( musicTrigger ) )
						{
								if ( m_musicTriggerStack[0] == musicTrigger )
								{
										m_musicTriggerStack.RemoveAt( 0 );
										if ( m_musicTriggerStack.Count > 0 )
										{
												SetMusicPlaylist( m_musicTriggerStack[0].playList );
												PlayMusicPlaylist();
										}
										else
										{
												AudioController.StopMusic();
										}
								}
								else
								{
										m_musicTriggerStack.Remove( musicTrigger );
								}
						}
				}
				
				/// <summary>
				/// Alters run in ascending priority order because the active list is kept sorted.
				/// </summary>
				public void Update()
				{
						for ( int i = 0; i < m_activeSoundAltersCount; i++ )
						{
								m_activeSoundAlters[i].Update();
						}
				}
				
				/// <summary>
				/// The alter is inserted before the first alter with a strictly higher priority, so
				/// equal priorities keep their activation order. For example, with priorities [1,
				/// 3, 3], a new 2 goes to index 1 and a new 3 goes to the end.
				/// </summary>
				private void ActivateSoundAlter( SoundAlterInstance alter )
				{
						for ( int i = 0; i < m_activeSoundAltersCount; i++ )
						{
								if ( alter.Definition.priority < m_activeSoundAlters[i].Definition.priority )
								{
										m_activeSoundAlters.Insert( i, alter );
										m_activeSoundAltersCount++;
										return;
								}
						}
			
						m_activeSoundAlters.Add( alter );
						m_activeSoundAltersCount++;
				}
		}
}

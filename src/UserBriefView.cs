/*
 * Keeps a map-sector brief widget in step with one user of the GlobalMapSectorContext held by the
 * linked sector view. The widget shows the user's name, sector, level, alliance emblem, wonder
 * bonus, shields and an own-frame highlight. While enabled it listens to the view's ContextChanged
 * and rebinds whenever the context object changes. Each binding goes through SubscribeTo, which
 * attaches a handler, records it in _subscribed and runs it once so the widgets show current
 * values at once. Unsubscribe detaches every recorded handler on a context swap and on disable.
 */
using System;
using System.Collections.Generic;
using Assets.Utils;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Common.Buttons;
using UnityEngine;

public class UserBriefView : MonoBehaviour {
  /// <summary>
  /// Serializable so the widget references can be set in the inspector; the alliance subscriptions
  /// toggle and retint these parts.
  /// </summary>
  [Serializable]
  public class AllianceData {
    public UIWidget AllianceLogo;
    public UISprite LogoBackground;

    public UISprite LogoMask;
    public UISprite LogoImage;
    public GameObject BonusContainerLabel;

    public GameObject BonusContainerBackground;
    public UILabel WonderBonusLabel;
  }


  /// <summary>
  /// MyFrame and MyLevelFrame light up only for the local user's own slot; the two shield objects
  /// may be left unassigned.
  /// </summary>
  [Serializable]
  public class UserData {
    public UISprite MyFrame;
    public UISprite MyLevelFrame;
    public UILabel Username;
    public UILabel SectorName;
    public UILabel LevelLabel;
    public UISprite UserBrief;
    public GameObject ShieldAnim;
    public GameObject ShieldPeaceAnim;
  }


  // Fields

  [SerializeField]
  private Assets.Views.Base.GlobalMap.GlobalMapSectorElementView _view;

  [SerializeField]
  private UserData _userData;
  [SerializeField]
  private AllianceData _allianceData;
  /// <summary>
  /// Picks OccupantUser over User in Subscribe, and picks which of ThisUserOccupant or ThisUser
  /// lights the own frame.
  /// </summary>
  [SerializeField]
  private bool _isOccupant;

  private UserNoteContext _userNote;
  private GlobalMapSectorContext _context;

  /// <summary>
  /// One handler per property, kept so Unsubscribe can detach exactly what was attached; a property
  /// should be bound once per context, since a second bind overwrites its entry.
  /// </summary>
  private readonly Dictionary<Property, NotifyPropertyChanged> _subscribed = new Dictionary<Property, NotifyPropertyChanged>();

  // Context Changes

  public  void OnEnable() {
    _view.ContextChanged += ViewOnContextChanged;
    // Run once by hand so a context set while this component was disabled is picked up.
    ViewOnContextChanged();
  }

  public void OnDisable() {
    Unsubscribe();
    _view.ContextChanged -= ViewOnContextChanged;
    // Clearing the context makes the next OnEnable see a difference and rebind, unless the view's
    // context is null.
    _context = null;
  }

  private void ViewOnContextChanged() {
    // The same context is already bound; subscribing again would attach every handler twice.
    if (_context == _view.Context) {
      return;
    }
    if (_context != null) {
      Unsubscribe();
    }
    _context = _view.Context;
    if (_context != null) {
      Subscribe();
    }
  }



  // Subscribes

  private void Subscribe() {
    // Chosen once per binding; the delegates below read _userNote when they fire, so they follow
    // this choice.
    _userNote = _isOccupant
      ? _context.OccupantUser
      : _context.User;

    SubscribeTo(_userNote.UserName, delegate {
      _userData.Username.text = _userNote.UserName.Value;
    });

    SubscribeTo(_userNote.SectorName, delegate {
      _userData.SectorName.text = _userNote.SectorName.Value;
    });

    SubscribeTo(_userNote.AvatarContext.CurrentLevel, delegate {
      var val = _userNote.AvatarContext.CurrentLevel.Value;
      _userData.LevelLabel.text = val.ToString();
    });



    // The frame depends on both flags, so either one changing re-runs the same check.
    SubscribeTo(_context.ThisUser, OnThisUserChange);
    SubscribeTo(_context.ThisUserOccupant, OnThisUserChange);

    SubscribeTo(_userNote.UserStatusIndex, UserStatusIndexOnChange);


    // Alliances
    SubscribeTo(_userNote.AvatarContext.HasAnAlliance, delegate {
      _allianceData.AllianceLogo.gameObject.SetActive(_userNote.AvatarContext.HasAnAlliance.Value);
    });
    SubscribeTo(_userNote.AvatarContext.AllianceEmblem.BackgroundImageName, delegate {
      _allianceData.LogoBackground.SetNewSpriteName(_userNote.AvatarContext.AllianceEmblem.BackgroundImageName.Value);
    });
    SubscribeTo(_userNote.AvatarContext.AllianceEmblem.BackgroundImageMaskName, delegate {
      _allianceData.LogoMask.SetNewSpriteName(_userNote.AvatarContext.AllianceEmblem.BackgroundImageMaskName.Value);
    });
    SubscribeTo(_userNote.AvatarContext.AllianceEmblem.Color, delegate {
      _allianceData.LogoMask.color = _userNote.AvatarContext.AllianceEmblem.Color.Value;
    });
    SubscribeTo(_userNote.AvatarContext.AllianceEmblem.LogoImageName, delegate {
      _allianceData.LogoImage.SetNewSpriteName(_userNote.AvatarContext.AllianceEmblem.LogoImageName.Value);
    });
    SubscribeTo(_userNote.AvatarContext.AllianceEmblem.IsCustomLogo, delegate {
      var enable = !_userNote.AvatarContext.AllianceEmblem.IsCustomLogo.Value;
      _allianceData.LogoMask.gameObject.SetActive(enable);
      _allianceData.LogoBackground.gameObject.SetActive(enable);
    });
    SubscribeTo(_userNote.KingData.HasAllianceWonderBonus, delegate {
      _allianceData.BonusContainerLabel.SetActive(_userNote.KingData.HasAllianceWonderBonus.Value);
      _allianceData.BonusContainerBackground.SetActive(_userNote.KingData.HasAllianceWonderBonus.Value);
    });
    SubscribeTo(_userNote.KingData.AllianceWonderBonus, delegate {
      _allianceData.WonderBonusLabel.text = _userNote.KingData.AllianceWonderBonus.Value;
    });
    SubscribeTo(_userNote.KingData.AllianceWonderBonusEmblem, AllianceWonderEmblemBonusOnChange);


    // Shield objects are optional; with none assigned their property is never subscribed.
    if (_userData.ShieldAnim != null) {
      SubscribeTo(_context.ShowNoviceDome, delegate {
        _userData.ShieldAnim.SetActive(_context.ShowNoviceDome.Value);
      });
    }
    if (_userData.ShieldPeaceAnim != null) {
      SubscribeTo(_context.ShowPeaceShield, delegate {
        _userData.ShieldPeaceAnim.SetActive(_context.ShowPeaceShield.Value);
      });
    }
  }


  private void OnThisUserChange() {
    // && binds tighter than ||, so the frame shows for (ThisUser and not occupant) or
    // (ThisUserOccupant and occupant); an occupant slot with only ThisUser true stays hidden.
    var enable = _context.ThisUser.Value && !_isOccupant || _context.ThisUserOccupant.Value && _isOccupant;
    _userData.MyFrame.gameObject.SetActive(enable);
    _userData.MyLevelFrame.gameObject.SetActive(enable);
  }




  private void UserStatusIndexOnChange() {
    var statusIndex = _userNote.UserStatusIndex.Value;

    // Gray stays for any index outside 0 to 5; indices 0 and 3 both map to neutral white.
    ColorType color = ColorType.InactiveGrayLabel;
    switch (statusIndex) {
      case 0:
        color = ColorType.NeutralWhiteLabel;
        break;
      case 1:
        color = ColorType.AllyGreenLabel;
        break;
      case 2:
        color = ColorType.EnemyRedLabel;
        break;
      case 3:
        color = ColorType.NeutralWhiteLabel;
        break;
      case 4:
        color = ColorType.ClanmateBlueLabel;
        break;
      case 5:
        color = ColorType.KingLabel;
        break;
    }

    // The same preset color tints both the brief sprite and the name label.
    var newColor = TDRColorsPreset.GetColor(color).Color;

    _userData.UserBrief.color = newColor;
    _userData.Username.color = newColor;
  }











  private void AllianceWonderEmblemBonusOnChange() {
    // The stored value is cast to the emblem enum; any value other than Defender, Attacker or King
    // leaves the label gray.
    var enumBonusEmblem = (TdrEnumNoticeEmblemType)_userNote.KingData.AllianceWonderBonusEmblem.Value;


    ColorType color = ColorType.InactiveGrayLabel;
    switch (enumBonusEmblem) {
      case TdrEnumNoticeEmblemType.Defender:
        color = ColorType.AllyGreenLabel;
        break;
      case TdrEnumNoticeEmblemType.Attacker:
        color = ColorType.EnemyRedLabel;
        break;
      case TdrEnumNoticeEmblemType.King:
        color = ColorType.KingLabel;
        break;

    }

    var newColor = TDRColorsPreset.GetColor(color).Color;

    _allianceData.WonderBonusLabel.color = newColor;
  }

  // Helpers

  private void Unsubscribe() {
    // Handlers are removed while enumerating, and the dictionary is cleared only after the loop,
    // since changing it during enumeration would throw.
    foreach (var kvp in _subscribed) {
      kvp.Key.OnChange -= kvp.Value;
    }
    _subscribed.Clear();
  }

  private void SubscribeTo(Property property, NotifyPropertyChanged onChange) {
    property.OnChange += onChange;
    _subscribed[property] = onChange;
    // Immediate call so the widget reflects the current value without waiting for a change.
    onChange();
  }

}

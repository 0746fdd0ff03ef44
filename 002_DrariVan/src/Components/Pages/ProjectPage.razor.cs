/*
 * Holds the field state of the project editing page, which is reached by a route with an integer
 * project id and a user role: wait-dialog and upload flags, element references, dirty flags and
 * the state used to coordinate saves without blocking.
 */
using Microsoft.AspNetCore.Components;
using Syrizo;
using Syrizo.Models;
using Radzen;
using Radzen.Blazor;
using DrariVan.Components;
using DrariVan.Components.Dialogs;
using DrariVan.Services;
using System;
using System.Diagnostics;

namespace DrariVan.Components.Pages;

[Route("/project/edit/{ProjectId:int}/{UserRole}")]
public partial class ProjectPage : ComponentBase, IDisposable
{
    #region Fields
    bool showWaitDialog;
    bool uploadingImage;
    RadzenDataList<ProjectFloor> floorsDatalist;
    ElementReference textAreaRef;

    private bool _oteSending = false;
    /// <summary>
    /// Set once per component instance, so attaching a debugger later leaves it false.
    /// </summary>
    private readonly bool _isDebug = Debugger.IsAttached;
    /// <summary>
    /// Volatile so that each read sees the latest write, even across threads.
    /// </summary>
    private volatile bool _projectDirty;
    private volatile bool _jobsDirty;

    // Non-blocking save coordinator state
    private int _saveRunners;
    private bool _reloadRequested;
    private bool _deferredReloadScheduled;
    private bool _disposed;
    private SaveState _saveState = SaveState.Idle;
    private int _savedIndicatorToken;
    #endregion
}

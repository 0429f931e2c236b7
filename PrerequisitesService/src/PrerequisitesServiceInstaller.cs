/*
 * Installer found through RunInstaller(true). Install runs the base install steps first and then
 * runs the registry prerequisite check by constructing PrerequisitesService. Any failure is
 * rethrown as a PrerequisitesException that carries only a message, so the install stops with that
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Security.Permissions;
using PrerequisitesService.Exceptions;
using PrerequisitesService.Services;

namespace PrerequisitesService
{
    [RunInstaller(true)]
    public partial class PrerequisitesServiceInstaller : System.Configuration.Install.Installer
    {
        public PrerequisitesServiceInstaller()
        {
            InitializeComponent();
        }

        [SecurityPermission(SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                base.Install(stateSaver);
                // The new object is thrown away, because its constructor does the check. The check
                // runs only if base.Install returned without throwing.
                new PrerequisitesService.Services.PrerequisitesService();
            }
            catch (PrerequisitesException exception)
            {
                throw new PrerequisitesException(exception.Message);
            }
            catch (Exception exception)
            {
                // Other exception types get a generic prefix, so callers see a single exception
                // type.
                throw new PrerequisitesException(string.Format("An unexpected problem occurred in the Prerequisites service: {0}", exception.Message));
            }
        }
    }
}

/*
 * Creates controllers through StructureMap, falling back to the default MVC factory when
 * resolution fails.
 */
using System;
using System.Web.Routing;
using System.Web.Mvc;
using StructureMap;
using System.Diagnostics;

namespace EVVEVAN.Common.Web.Mvc.Util
{
    public class StructureMapControllerFactory : DefaultControllerFactory
    {
        protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
        {
            try
            {
                // The "as" cast yields null for an IController that is not a Controller.
                return ObjectFactory.With(requestContext).GetInstance(controllerType) as Controller;
            }
            catch (StructureMapException)
            {
                // Writes the container's registrations to debug output to help diagnose the failed
                // resolution.
                Debug.WriteLine(ObjectFactory.WhatDoIHave());
                return base.GetControllerInstance(requestContext, controllerType);
            }
            catch
            {
                // Any other exception also falls back to default activation.
                return base.GetControllerInstance(requestContext, controllerType);
            }
        }
    }
}

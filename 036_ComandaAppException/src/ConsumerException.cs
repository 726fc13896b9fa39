/*
 * Static factory methods build the application's concrete exceptions, and this abstract base
 * declares the error list and status code that every subclass must supply.
 */
namespace ComandaApp.Exception;
using ComandaApp.Exception.BaseException;
using ComandaApp.Exception.BaseException.System;

using UnauthorizedException = BaseException.System.UnauthorizedException;

/// <summary>
/// The primary constructor passes the message straight to the base exception.
/// </summary>
public abstract class ConsumerException(string message) : SystemException(message)
{
    public static UnauthorizedException Unauthorized(string message) =>
        new UnauthorizedException(message);
    
    public static ConfigurationException Configuration(string message) =>
        new ConfigurationException(message);
    
    /// <summary>
    /// Login and permission failures are built without arguments.
    /// </summary>
    public static InvalidLoginException InvalidLogin() =>
        new InvalidLoginException();
    
    public static UserWithoutPermissionException UserWithoutPermission() =>
        new UserWithoutPermissionException();
    
    public static NotFoundException NotFound(string message) =>
        new NotFoundException(message);

    public static BadRequestException BadRequest(string message) =>
        new BadRequestException(message);
    
    /// <summary>
    /// Packs the order id, a status message, per-item error strings and a success flag into one
    /// exception.
    /// </summary>
    public static OrderItemException OrderException(int orderId, string statusMessage, List<string> itemErrors, bool success) 
        => new OrderItemException(orderId, statusMessage, itemErrors, success);
    
    public abstract List<string> GetErrors();

    public abstract int StatusCode {get;}
} 

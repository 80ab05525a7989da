namespace Lormevex.Core
{
    /// <summary>
    /// Коды ошибок базы данных
    /// </summary>
    public enum DbErrorCode
    {
        /// <summary>
        /// При удалении обнаружены ссылки с ON DELETE = FALSE
        /// </summary>
        DeletingWhenThereAreRefsWithFalseCascadeDelete = 20001,
        /// <summary>
        /// При восстановлении нет ссылочных строк в связанной таблице
        /// </summary>
        RestoringWhenThereIsNoReferencedRow = 20002,
        /// <summary>
        /// Недостаточно прав для обновления строки
        /// </summary>
        InsufficientPrivilegesToUpdateTheRow = 20003,
        /// <summary>
        /// Недостаточно прав для удаления строки
        /// </summary>
        InsufficientPrivilegesToDeleteTheRow = 20004,
        /// <summary>
        /// Попытка удаления системной колонки
        /// </summary>
        DeletingSystemColumn = 20005,
        /// <summary>
        /// Попытка переименования системной колонки
        /// </summary>
        RenamingSystemColumn = 20006,
        /// <summary>
        /// Такой СУБД переименование колонок не поддерживается
        /// </summary>
        RenamingColumnIsNotSupportedByDbms = 20007,
        /// <summary>
        /// Попытка изменить системное свойство системной колонки
        /// </summary>
        ChangingSystemPropertyOfSystemColumn = 20008,
        /// <summary>
        /// Добавление подразделения с уже существующим именем
        /// </summary>
        AddingUnitWithDuplicateName = 20017,
        /// <summary>
        /// Удаляемый элемент перечислителя не существует
        /// </summary>
        DeletingNonexistentEnumMember = 20018,
        /// <summary>
        /// Столбец не найден
        /// </summary>
        ColumnWasNotFound = 20019,
        /// <summary>
        /// При добавлении колонки обнаружен дубликат ID колонки
        /// </summary>
        AddingColumnWithDuplicateId = 20020,
        /// <summary>
        /// При добавлении колонки обнаружен дубликат имени колонки
        /// </summary>
        AddingColumnWithDuplicateName = 20021,
        /// <summary>
        /// При добавлении колонки обнаружен дубликат идентификатора таблицы, на которую ссылается колонка
        /// </summary>
        AddingDuplicateRefTarget = 20022,
        /// <summary>
        /// Удаляемая ссылка не существует
        /// </summary>
        DeletingNonexistentRefTarget = 20023,
        /// <summary>
        /// Не найдена ссылочная строчка
        /// </summary>
        ReferencedRowWasNotFound = 20024,
        /// <summary>
        /// При добавлении таблицы обнаружен дубликат ID
        /// </summary>
        AddingTableWithDuplicateId = 20025,
        /// <summary>
        /// При добавлении таблицы обнаружен дубликат имени
        /// </summary>
        AddingTableWithDuplicateName = 20026,
        /// <summary>
        /// При работе с таблицей по имени или ID таблица не найдена
        /// </summary>
        TableWasNotFound = 20027,
        /// <summary>
        /// Обнаружен дубликат ID индекса при добавлении ему нового значения
        /// </summary>
        AddingIndexWithDuplicateId = 20028,
        /// <summary>
        /// Обнаружен дубликат набора ID колонок при добавлении индекса
        /// </summary>
        AddingIndexWithDuplicateColumnSet = 20029,
        /// <summary>
        /// Ошибка при удалении несуществующего индекса
        /// </summary>
        DeletingNonexistentIndex = 20030,
        /// <summary>
        /// Добавление подразделения с уже существующим ID
        /// </summary>
        AddingUnitWithDuplicateId = 20031,
        /// <summary>
        /// При работе с элементом структуры не найден указанный ID
        /// </summary>
        UnitWasNotFound = 20032,
        /// <summary>
        /// При добавлении родительского элемента обнаружен цикл в графе структуры
        /// </summary>
        BuildingCycleOfUnits = 20033,
        /// <summary>
        /// Добавление роли с уже существующим именем
        /// </summary>
        AddingRoleWithDuplicateName = 20034,
        /// <summary>
        /// Не найдена запись с указанным именем роли
        /// </summary>
        RoleWasNotFound = 20035,
        /// <summary>
        /// Не найдена запись с указанным именем пользователя
        /// </summary>
        UserWasNotFound = 20036,
        /// <summary>
        /// Добавление в роль ранее добавленного туда пользователя
        /// </summary>
        AddingUserInRoleTwice = 20037,
        /// <summary>
        /// Добавление в роль ранее добавленной туда роли
        /// </summary>
        AddingRoleInRoleTwice = 20038,
        /// <summary>
        /// Не найдено вхождение пользователя в роль
        /// </summary>
        UserEnrollmentWasNotFound = 20039,
        /// <summary>
        /// Не найдено вхождение роли в роль
        /// </summary>
        RoleEnrollmentWasNotFound = 20040,
        /// <summary>
        /// Добавление пользователя с уже существующим именем
        /// </summary>
        AddingUserWithDuplicateName = 20041,
        /// <summary>
        /// Невозможно изменить для текущего пользователя право на вход.
        /// </summary>
        ChangingCurrentUserCanLogon = 20042,
        /// <summary>
        /// Невозможно изменить для текущего пользователя право управлять безопасностью.
        /// </summary>
        ChangingCurrentUserCanChangeSecurity = 20043,
        /// <summary>
        /// Текущий пользователь не имеет права на управление безопасностью.
        /// </summary>
        CurrentUserHasNoPermissionToChangeSecurity = 20044,
        /// <summary>
        /// Недостаточно прав для изменения настроек безопасности.
        /// </summary>
        InsufficientPrivilegesToChangeSecurityPermissions = 20045,
        /// <summary>
        /// Невозможно удалить текущего пользователя.
        /// </summary>
        DeletingCurrentUser = 20046,
        /// <summary>
        /// Не найден пользователь или роль.
        /// </summary>
        PrincipalWasNotFound = 20047,
        /// <summary>
        /// Добавление уже существующих прав на таблицу.
        /// </summary>
        AddingDuplicateTablePermission = 20048,
        /// <summary>
        /// Не найдены указанные права на таблицу.
        /// </summary>
        TablePermissionWasNotFound = 20049,
        /// <summary>
        /// Добавление уже существующей связи подразделения и его родительского подразделения.
        /// </summary>
        AddingDuplicateUnitParent = 20050,
        /// <summary>
        /// Не найдена связь подразделения и его родительского подразделения.
        /// </summary>
        UnitParentWasNotFound = 20051,
        /// <summary>
        /// Добавление уже существующей связи пользователя с подразделением.
        /// </summary>
        AddingDuplicateUserUnit = 20052,
        /// <summary>
        /// Не найдена запись о принадлежности пользователя подразделению.
        /// </summary>
        UserInUnitWasNotFound = 20053,
        /// <summary>
        /// Попытка добавить в перечислитель элемент, который уже имеется.
        /// </summary>
        AddingDuplicateEnumMember = 20054,        
        /// <summary>
        /// Нарушено условие уникальности строки.
        /// </summary>
        BreakingUniqueness = 20055,

        /// <summary>
        /// Zero is kept apart from the database codes, which lie in the 20001–20055 range, so no
        /// real error maps to it. The codes are not contiguous: 20009 to 20016 have no members, so
        /// a code there will not match any named value. Any number returned by the database can
        /// still be cast to this enum, but only the listed values carry a name, so a check on a
        /// specific member fails for any other code. When new errors are added on the database
        /// side, each one needs a matching member here with the same number, or it will come
        /// through unnamed.
        /// </summary>
        None = 0
    }
}
